// Stand-in for Syncfusion's SfSwitch (Syncfusion.Buttons.XForms): look settings as state; it draws nothing.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum VisualType { Default, Cupertino, Material }

    /// <summary>
    /// Holds no on/off value, unlike Syncfusion's SfSwitch with its IsOn property.
    /// </summary>
    public class SfSwitch : View
    {
        public static readonly BindableProperty VisualTypeProperty =
            BindableProperty.Create(nameof(VisualType), typeof(VisualType), typeof(SfSwitch), VisualType.Default);
        public static readonly BindableProperty SwitchSettingsProperty =
            BindableProperty.Create(nameof(SwitchSettings), typeof(SwitchSettings), typeof(SfSwitch));

        public VisualType VisualType { get => (VisualType)GetValue(VisualTypeProperty); set => SetValue(VisualTypeProperty, value); }
        public SwitchSettings SwitchSettings { get => (SwitchSettings)GetValue(SwitchSettingsProperty); set => SetValue(SwitchSettingsProperty, value); }
    }

    public class SwitchSettings
    {
        public Color BusyIndicatorColor { get; set; }
        public Color ThumbBorderColor { get; set; }
        public Color ThumbColor { get; set; }
        public Color TrackBorderColor { get; set; }
        public Color TrackColor { get; set; }
    }

    public class DefaultSwitchSettings<TState> : SwitchSettings { }

    public sealed class OnState { }
    public sealed class OffState { }
    public sealed class IndeterminateState { }
}
