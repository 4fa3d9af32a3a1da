/*
 * Loads the page's XAML, then gives its two bindable lists their item templates.
 */
namespace Elmezo.Views
{
	public partial class ResultsPage : Xamarin.Forms.ContentPage
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ResultsPage()
		{
			InitializeComponent();
			// Runs after InitializeComponent, which assigns ao5List and mo3List.
			Xamarin.Forms.BindableLayout.SetItemTemplate(ao5List, new Xamarin.Forms.DataTemplate(new PlayerRowTemplate().LoadDataTemplate));
			Xamarin.Forms.BindableLayout.SetItemTemplate(mo3List, CreatePlayerResultTemplate());
		}
	}
}
