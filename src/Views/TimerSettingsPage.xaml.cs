/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TimerSettingsPage : ContentPage
	{
		public TimerSettingsPage ()
		{
			// Builds the controls declared in XAML.
			InitializeComponent ();
		}
	}
}
