// Stand-in for Xamarin.CommunityToolkit's ShadowEffect: the shadow's attached properties as state; nothing is drawn.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class ShadowEffect
    {
        /// <summary>
        /// These properties have no change handler here, while in the toolkit setting them attaches
        /// the shadow effect to the view's Effects.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Default);
        public static readonly BindableProperty OffsetYProperty =
            BindableProperty.CreateAttached("OffsetY", typeof(double), typeof(ShadowEffect), 0d);
        public static readonly BindableProperty RadiusProperty =
            BindableProperty.CreateAttached("Radius", typeof(double), typeof(ShadowEffect), 0d);

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);
        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);
        public static double GetOffsetY(BindableObject view) => (double)view.GetValue(OffsetYProperty);
        public static void SetOffsetY(BindableObject view, double value) => view.SetValue(OffsetYProperty, value);
        public static double GetRadius(BindableObject view) => (double)view.GetValue(RadiusProperty);
        public static void SetRadius(BindableObject view, double value) => view.SetValue(RadiusProperty, value);
    }
}
