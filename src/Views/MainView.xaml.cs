/*
 * Keeps keyboard focus in step with the manual time input panel: showing the panel focuses its
 * entry, and hiding it removes focus.
 */
using Elmezo.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views {
    public partial class MainView : ContentView {
        // Named parts of the timer screen, set by InitializeComponent (MainView.Layout.cs).
        private StackLayout manualInputView;
        private CustomEntryWithValidation manualTimeInputEntry;

        public MainView() {
            InitializeComponent();
            // Must follow InitializeComponent, because manualInputView is only assigned there.
            manualInputView.PropertyChanged += ManualInputView_PropertyChanged;
        }

        ~MainView() {
            manualInputView.PropertyChanged -= ManualInputView_PropertyChanged;
        }

        private void ManualInputView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // nameof(IsVisible) yields "IsVisible", the same name the panel reports for its
            // visibility, so all other property changes are ignored.
            if (e.PropertyName == nameof(IsVisible)) {
                if(manualInputView.IsVisible) {
                    manualTimeInputEntry.Entry.Focus();
                }else {
                    manualTimeInputEntry.Entry.Unfocus();
                }
            }
        }
    }
}
