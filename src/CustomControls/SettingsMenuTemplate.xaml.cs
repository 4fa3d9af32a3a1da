/*
 * Defines a settings row control whose icon glyph, text and command are bindable properties, with
 * CLR wrappers that read through GetValue. Each setter compares the new value with the current
 * one, returns early when they are equal, and otherwise stores it and raises a change
 * notification.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsMenuTemplate : StackLayout
    {
        public static readonly BindableProperty IconGlyphProperty = BindableProperty.Create(nameof(IconGlyph), typeof(string), typeof(SettingsMenuTemplate), null, BindingMode.OneWay);

        /// <summary>
        /// Text defaults to an empty string, while the glyph and command default to null.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SettingsMenuTemplate), string.Empty, BindingMode.OneWay);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SettingsMenuTemplate), null, BindingMode.OneWay);

        public string IconGlyph
        {
            get => (string)GetValue(IconGlyphProperty);
            // Bindings write through SetValue directly, so this equality check applies only when
            // code assigns the property.
            set
            {
                // Ordinal comparison, so values that differ only in case count as a change.
                if (string.Equals(IconGlyph, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(IconGlyphProperty, value);
                OnPropertyChanged(nameof(IconGlyph));
            }
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set
            {
                if (string.Equals(Text, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set
            {
                // Object.Equals treats commands as equal by reference unless the command type
                // overrides Equals.
                if (Equals(Command, value))
                {
                    return;
                }

                SetValue(CommandProperty, value);
                OnPropertyChanged(nameof(Command));
            }
        }

        public SettingsMenuTemplate()
        {
            InitializeComponent();
        }
    }
}
