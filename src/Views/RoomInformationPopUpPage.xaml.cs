/*
 * Code-behind for a popup page from the Rg.Plugins.Popup library; its layout is declared in the
 * paired XAML file, which is compiled at build time, and the code here does nothing beyond loading
 * that markup.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using FFImageLoading.Svg.Forms;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms.PancakeView;

using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Diagnostics.CodeAnalysis;
using Rg.Plugins.Popup.Enums;
using Elmezo.Entity;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomInformationPopUpPage : PopupPage
    {
        public RoomInformationPopUpPage()
        {
            // Builds the controls declared in the XAML; any element named there can be reached
            // from code only after this call returns.
            InitializeComponent();
        }

    }

  
}
