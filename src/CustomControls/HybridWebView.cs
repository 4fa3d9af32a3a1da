/*
 * WebView with a bindable Uri string and one slot for a callback that takes a string.
 * RegisterAction fills the slot and replaces any earlier callback, InvokeAction passes data to it,
 * and Cleanup empties it.
 */
using Xamarin.Forms;

namespace Elmezo.CustomControls
{
    public class HybridWebView : WebView
    {
        private System.Action<string> action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(HybridWebView), default(string), Xamarin.Forms.BindingMode.OneWay);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set
            {
                if (string.Equals(Uri, value, System.StringComparison.Ordinal))
                    return;

                SetValue(UriProperty, value);
                OnPropertyChanged(nameof(Uri));
            }
        }

        public void RegisterAction(System.Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        public void InvokeAction(string data)
        {
            // Data is dropped without notice when no callback is registered, after Cleanup, or
            // when the data is null.
            if (action == null || data == null) return;
            action.Invoke(data);
        }
    }
}
