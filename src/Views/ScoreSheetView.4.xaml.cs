using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
	public partial class ScoreSheetView : ContentView
	{
		public ScoreSheetView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Each read builds a new DataTemplate.
		/// </summary>
		internal DataTemplate PlayerHeaderTemplate => CreateHeaderTemplate("Player");

		internal DataTemplate Attempt1HeaderTemplate => CreateHeaderTemplate("1");

		internal DataTemplate Attempt2HeaderTemplate => CreateHeaderTemplate("2");

		internal DataTemplate Attempt3HeaderTemplate => CreateHeaderTemplate("3");

		internal DataTemplate Attempt4HeaderTemplate => CreateHeaderTemplate("4");

		private DataTemplate CreateHeaderTemplate(string headerText)
		{
			// The factory runs once per realized header cell, so the colour lookup happens then,
			// not when the template is built; each header gets a new Label.
			return new DataTemplate(() => new Label
			{
				FontFamily = "MontserratSemiBold",
				HorizontalTextAlignment = TextAlignment.Center,
				Text = headerText,
				TextColor = (Color)FindStaticResource("AccentColor"),
				VerticalTextAlignment = TextAlignment.Center
			});
		}

		private object FindStaticResource(string key)
		{
			// Resources on this view take precedence over application resources; a missing key in
			// both throws from the application dictionary.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
