/*
 * Displays a Frame-based menu option made of an icon label and two text labels declared in the
 * XAML, and exposes their content as four bindable string properties. Setting a property, directly
 * or through a binding, stores it in the BindableProperty system. Its change callback then copies
 * the new value onto the matching child element. The glyph and font family go to FontAwesomeIcon,
 * and the label and caption text go to MenuLabel and MenuCaption.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayOptionMenuTemplate : Frame
    {
        /// <summary>
        /// Each property defaults to TwoWay binding, so a binding on it writes values set here back
        /// to its source unless the binding names another mode; the three text properties start as
        /// null.
        /// </summary>
        public static readonly BindableProperty IconGlyphProperty = BindableProperty.Create(
            nameof(IconGlyph),
            typeof(string),
            typeof(PlayOptionMenuTemplate),
            default(string),
            BindingMode.TwoWay,
            null,
            IconGlyphPropertyChanged);

        public static readonly BindableProperty MenuLabelTextProperty = BindableProperty.Create(
            nameof(MenuLabelText),
            typeof(string),
            typeof(PlayOptionMenuTemplate),
            default(string),
            BindingMode.TwoWay,
            null,
            MenuLabelTextPropertyChanged);

        public static readonly BindableProperty MenuCaptionTextProperty = BindableProperty.Create(
            nameof(MenuCaptionText),
            typeof(string),
            typeof(PlayOptionMenuTemplate),
            default(string),
            BindingMode.TwoWay,
            null,
            MenuCaptionTextPropertyChanged);

        /// <summary>
        /// Unlike the three text properties, this one starts with a named font family instead of
        /// null.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
            nameof(FontFamily),
            typeof(string),
            typeof(PlayOptionMenuTemplate),
            "FontAwesomeSolid",
            BindingMode.TwoWay,
            null,
            FontFamilyPropertyChanged);

        public string IconGlyph
        {
            get
            {
                return (string)GetValue(IconGlyphProperty);
            }
            set
            {
                // Ordinal comparison skips the store when the value is unchanged, so assigning the
                // same glyph twice raises no notification; null compared with null also counts as
                // unchanged.
                if (string.Equals(IconGlyph, value, System.StringComparison.Ordinal))
                    return;

                SetValue(IconGlyphProperty, value);
                OnPropertyChanged(nameof(IconGlyph));
            }
        }

        public string MenuLabelText
        {
            get
            {
                return (string)GetValue(MenuLabelTextProperty);
            }
            set
            {
                if (string.Equals(MenuLabelText, value, System.StringComparison.Ordinal))
                    return;

                SetValue(MenuLabelTextProperty, value);
                OnPropertyChanged(nameof(MenuLabelText));
            }
        }

        public string MenuCaptionText
        {
            get
            {
                return (string)GetValue(MenuCaptionTextProperty);
            }
            set
            {
                if (string.Equals(MenuCaptionText, value, System.StringComparison.Ordinal))
                    return;

                SetValue(MenuCaptionTextProperty, value);
                OnPropertyChanged(nameof(MenuCaptionText));
            }
        }

        public string FontFamily
        {
            get
            {
                return (string)GetValue(FontFamilyProperty);
            }
            set
            {
                if (string.Equals(FontFamily, value, System.StringComparison.Ordinal))
                    return;

                SetValue(FontFamilyProperty, value);
                OnPropertyChanged(nameof(FontFamily));
            }
        }

        public PlayOptionMenuTemplate()
        {
            // This must run first because it creates the named children that every change callback
            // writes to.
            InitializeComponent();
        }

        private static void IconGlyphPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast guard returns without touching any child when the bindable object is not
            // this control type.
            var menuOptionPanel = bindable as PlayOptionMenuTemplate;
            if (menuOptionPanel == null)
                return;

            // A null value sets the icon text to null, which clears the glyph.
            menuOptionPanel.FontAwesomeIcon.Text = newValue?.ToString();
        }

        private static void MenuLabelTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var menuOptionPanel = bindable as PlayOptionMenuTemplate;
            if (menuOptionPanel == null)
                return;

            // This follows the same pattern as the icon callback, with MenuLabel as the target.
            menuOptionPanel.MenuLabel.Text = newValue?.ToString();
        }

        private static void MenuCaptionTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var menuOptionPanel = bindable as PlayOptionMenuTemplate;
            if (menuOptionPanel == null)
                return;

            menuOptionPanel.MenuCaption.Text = newValue?.ToString();
        }

        private static void FontFamilyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var menuOptionPanel = bindable as PlayOptionMenuTemplate;
            if (menuOptionPanel == null)
                return;

            // Only the icon label's font changes; the label and caption keep whatever font the
            // XAML gives them.
            menuOptionPanel.FontAwesomeIcon.FontFamily = newValue?.ToString();
        }
    }
}
