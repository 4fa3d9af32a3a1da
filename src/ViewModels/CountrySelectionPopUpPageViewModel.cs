/*
 * Backs a country picker pop-up. On arrival it parses the embedded countries.json resource into a
 * full list and binds it through Countries. The list narrows as SearchText changes. Selecting a
 * row closes the pop-up by going back with that country's name under "SelectedCountry".
 * _countryList stays as parsed, and Countries is either that same list or a filtered copy of it.
 */
using System;
using Prism.Navigation;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Json;
using FFImageLoading.Helpers;
using Newtonsoft.Json;
using Elmezo.Model;
using Prism.Commands;

namespace Elmezo.ViewModels
{
    public class CountrySelectionPopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Full parsed list, kept so that each search filters from all countries rather than from
        /// the previous result.
        /// </summary>
        private List<CountryModel> _countryList;
        private string _searchText;

        #region --- Public properties ---
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // The comparison is ordinal, so changing only letter case still counts as new text
                // and refilters.
                if (string.Equals(_searchText, value, StringComparison.Ordinal))
                    return;

                // Blank or whitespace-only text restores the full list. Otherwise any name
                // containing the text in any case is kept; for example "land" and "LAND" both keep
                // "Finland" and "Iceland".
                if (string.IsNullOrWhiteSpace(value))
                    Countries = _countryList;
                else
                    Countries = _countryList.Where(c => c.name.ToLower().Contains(value.ToLower())).ToList();

                // The filter runs before the field is stored, so Countries raises its change
                // before SearchText does.
                _searchText = value;

                OnPropertyChanged(nameof(SearchText));
            }
        }

        private List<CountryModel> _countries;
        public List<CountryModel> Countries
        {
            get { return _countries; }
            set
            {
                if (Equals(Countries, value))
                    return;

                _countries = value;

                OnPropertyChanged(nameof(Countries));
            }
        }
        #endregion

        #region --- Public command properties ---
        public ICommand SelectCountryCommand => new DelegateCommand<CountryModel>(async (CountryModel c) => await SelectCountry(c));
        #endregion

        public CountrySelectionPopUpPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var resourceName = "countries.json";
            var assembly = typeof(Views.CountrySelectionPopUpPage).GetTypeInfo().Assembly;
            // The resource name is built as the assembly name, a dot, then the file name, so the
            // file must be embedded under exactly that name.
            using (var stream = new StreamReader(assembly.GetManifestResourceStream($"{assembly.GetName().Name}.{resourceName}")))
            {
                // Runs on every arrival, so the full list is reparsed and Countries is reset to
                // it, while _searchText keeps its old value.
                _countryList = JsonConvert.DeserializeObject<List<CountryModel>>(stream.ReadToEnd());
                Countries = _countryList;
            }
        }

        private async Task SelectCountry(CountryModel country)
        {
            var param = new NavigationParameters
            {
                { "SelectedCountry", country.name }
            };

            await _navigationService.GoBackAsync(param);
        }
    }
}
