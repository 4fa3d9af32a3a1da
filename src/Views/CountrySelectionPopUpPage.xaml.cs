/*
 * A popup page from the Rg.Plugins.Popup library whose content is defined in its compiled XAML.
 */
using Elmezo.Model;
using Elmezo.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CountrySelectionPopUpPage : PopupPage
	{
		public CountrySelectionPopUpPage()
		{
			// Loads the controls declared in the paired XAML file; without this call the page is
			// empty.
			InitializeComponent();
		}

	}
}
