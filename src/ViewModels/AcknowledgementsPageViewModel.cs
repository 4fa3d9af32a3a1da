/*
 * Backs a page that lists credits for third-party work. Each entry pairs a display title with a
 * link, and selecting an entry opens its link in the system browser. The list is rebuilt on every
 * navigation to the page. Its setter raises a change notification, so the bound view shows each
 * new list.
 */
using Elmezo.Model;
using Elmezo.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class AcknowledgementsPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Views bind to the property with this exact spelling.
        /// </summary>
        private List<AcknowledgementModel> acknowlegements;
        public List<AcknowledgementModel> Acknowlegements
        {
            get => acknowlegements;
            set
            {
                // Equals here compares list references, so each freshly built list passes and
                // notifies the view; only assigning the same instance again is skipped.
                if (Equals(Acknowlegements, value))
                    return;
                acknowlegements = value;
                OnPropertyChanged(nameof(Acknowlegements));
            }
        }

        /// <summary>
        /// The command's parameter is the tapped entry, passed straight to SelectAcknowledgement; a
        /// new command is built on each read.
        /// </summary>
        public System.Windows.Input.ICommand SelectAcknowledgementCommand => new DelegateCommand<AcknowledgementModel>(async (AcknowledgementModel a) => await SelectAcknowledgement(a));

        public AcknowledgementsPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Nothing is released when leaving; the list stays until the next navigation rebuilds it.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Entries appear in the order written here. Each Title is the text the view shows, and
            // each Link is opened exactly as written when its entry is selected.
            Acknowlegements = new List<AcknowledgementModel>() {
                new AcknowledgementModel(){
                    Title = "TNoodle - thewca",
                    Link = "https://github.com/thewca/tnoodle"
                },
                new AcknowledgementModel(){
                    Title = "TNoodle.NET - gaosui",
                    Link = "https://github.com/gaosui/TNoodle.NET"
                },
                new AcknowledgementModel(){
                    Title = "PuzzleGen - tdecker91",
                    Link = "https://github.com/tdecker91/puzzle-gen"
                },
                new AcknowledgementModel(){
                    Title = "countries.json - keeguon",
                    Link = "https://gist.github.com/keeguon/2310008"
                },
                new AcknowledgementModel(){
                    Title = "Animal icon vector created by freepik - www.freepik.com",
                    Link = "https://www.freepik.com/vectors/animal-icon"
                },
                new AcknowledgementModel(){
                    Title = "Game sound, bright synth, digital three tone beep 1 - Zapsplat.com",
                    Link = "https://www.Zapsplat.com"
                },
                new AcknowledgementModel(){
                    Title = "ACR User Dialog - aritchie",
                    Link = "https://github.com/aritchie/userdialogs"
                },
                new AcknowledgementModel(){
                    Title = "LottieXamarin - BaseFlow",
                    Link = "https://github.com/Baseflow/LottieXamarin"
                },
                new AcknowledgementModel(){
                    Title = "MarcTron.Admob - marcojak",
                    Link = "https://github.com/marcojak/MTAdmob"
                },
                new AcknowledgementModel(){
                    Title = "Plugin.CloudFirestore - f-miyu",
                    Link = "https://github.com/f-miyu/Plugin.CloudFirestore"
                },
                new AcknowledgementModel(){
                    Title = "Plugin.FirebaseAuth - f-miyu",
                    Link = "https://github.com/f-miyu/Plugin.FirebaseAuth"
                },
                new AcknowledgementModel(){
                    Title = "Plugin.FirebaseStorage - f-miyu",
                    Link = "https://github.com/f-miyu/Plugin.FirebaseStorage"
                },
                new AcknowledgementModel(){
                    Title = "ZXing.NET - Redth",
                    Link = "https://github.com/Redth/ZXing.Net.Mobile"
                }
            };
        }

        /// <summary>
        /// Public, so it can be called directly as well as through the command.
        /// </summary>
        public async Task SelectAcknowledgement(AcknowledgementModel acknowledgementModel)
        {
            // Any failure while opening the browser is swallowed, so a bad link leaves the page as
            // it was.
            try
            {
                // A null entry, or an entry whose link is empty or only whitespace, returns before
                // anything opens; for example, an entry given only a Title does nothing.
                if (string.IsNullOrWhiteSpace(acknowledgementModel?.Link))
                    return;
                await Browser.OpenAsync(acknowledgementModel.Link, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {

            }
        }
    }
}
