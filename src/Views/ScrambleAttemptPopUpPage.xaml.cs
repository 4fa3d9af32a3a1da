namespace Elmezo.Views
{
    using Rg.Plugins.Popup.Pages;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Popup page showing the details of a single scramble attempt.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScrambleAttemptPopUpPage : PopupPage
    {
        /// <summary>
        /// Creates a new instance of the ScrambleAttemptPopUpPage class.
        /// </summary>
        public ScrambleAttemptPopUpPage()
        {
            // Builds the visual tree from the XAML; bindings resolve against the view model that
            // Prism autowires through ViewModelLocator.
            this.InitializeComponent();
        }
    }
}
