/*
 * Runs a camera barcode scan with a custom overlay and passes each result's text, or null, to the
 * bound view model; the back button triggers view model navigation instead.
 */
using Elmezo.CustomControls;
using Elmezo.ViewModels;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Elmezo.Views
{
    public partial class ScannerPage : ZXingScannerPage
    {
        /// <summary>
        /// Read from BindingContext on each use; null unless the context is a ScannerPageViewModel.
        /// </summary>
        ScannerPageViewModel _scannerPageViewModel => BindingContext as ScannerPageViewModel;

        public ScannerPage() : base(new MobileBarcodeScanningOptions
        {
            AutoRotate = false,
            UseFrontCameraIfAvailable = false,
            TryHarder = true,
        },
        new OverlayView())
        {
            InitializeComponent();
            OnScanResult += ScannerPage_OnScanResult;
        }

        ~ScannerPage()
        {
            OnScanResult -= ScannerPage_OnScanResult;
        }

        void ScannerPage_OnScanResult(Result result)
        {
            _scannerPageViewModel.OnScanResultCommand.Execute(result?.Text);
        }

        protected override bool OnBackButtonPressed()
        {
            _scannerPageViewModel.ScannerPageNavigateToTabbedPageCommand.Execute(null);
            // Returning true marks the press handled, so the platform's default back action is
            // skipped.
            return true;
        }
    }
}
