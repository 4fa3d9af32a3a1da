/*
 * Supplies header templates for the score sheet's leading columns: a "Player" header and headers
 * labelled "1" to "4", each passed as a label to CreateHeaderTemplate.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
	using DataTemplate = Xamarin.Forms.DataTemplate;

	public partial class ScoreSheetView : ContentView
	{
		/// <summary>
		/// Expression-bodied, so every read calls CreateHeaderTemplate again instead of returning a
		/// stored template.
		/// </summary>
		public DataTemplate PlayerHeaderTemplate => CreateHeaderTemplate("Player");

		public DataTemplate Attempt1HeaderTemplate => CreateHeaderTemplate("1");

		public DataTemplate Attempt2HeaderTemplate => CreateHeaderTemplate("2");

		public DataTemplate Attempt3HeaderTemplate => CreateHeaderTemplate("3");

		public DataTemplate Attempt4HeaderTemplate => CreateHeaderTemplate("4");
	}
}
