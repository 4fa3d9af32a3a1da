/*
 * A Xamarin.Forms StackLayout title bar that exposes bindable properties for a left icon and a
 * right icon, each paired with a command, plus title text and its horizontal alignment. Each
 * property pairs a static BindableProperty with a CLR wrapper. The wrapper's setter returns early
 * when the new value equals the current one; otherwise it stores the value through SetValue and
 * raises a change notification under the wrapper's name.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomTitleView : StackLayout
    {
        public CustomTitleView()
        {
            // Loads the compiled XAML for this layout, so it has to run when the view is
            // constructed.
            InitializeComponent();
        }

        #region Left Icon
        /// <summary>
        /// Registered TwoWay, so a value the control sets can flow back to a bound source. The
        /// default is an empty string, not null.
        /// </summary>
        public static readonly BindableProperty LeftIconProperty =
            BindableProperty.Create(nameof(LeftIcon), typeof(string), typeof(CustomTitleView), string.Empty, BindingMode.TwoWay);

        public string LeftIcon
        {
            get { return (string)GetValue(LeftIconProperty); }
            set
            {
                // The comparison is ordinal, so "Menu" and "menu" count as different values and
                // both cause an update. An identical value returns without storing or notifying.
                if (string.Equals(LeftIcon, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(LeftIconProperty, value);
                OnPropertyChanged(nameof(LeftIcon));
            }
        }

        public static readonly BindableProperty LeftIconCommandProperty =
            BindableProperty.Create(nameof(LeftIconCommand), typeof(ICommand), typeof(CustomTitleView), null, BindingMode.TwoWay);
        public ICommand LeftIconCommand
        {
            get { return (ICommand)GetValue(LeftIconCommandProperty); }
            set
            {
                // The static Equals treats two nulls as equal, so assigning null again is a no-op.
                // Commands that do not override Equals are compared by reference.
                if (Equals(LeftIconCommand, value))
                {
                    return;
                }

                SetValue(LeftIconCommandProperty, value);
                OnPropertyChanged(nameof(LeftIconCommand));
            }
        }
        #endregion

        #region Right Icon
        /// <summary>
        /// Mirrors the left icon: an empty-string default and TwoWay binding.
        /// </summary>
        public static readonly BindableProperty RightIconProperty =
            BindableProperty.Create(nameof(RightIcon), typeof(string), typeof(CustomTitleView), string.Empty, BindingMode.TwoWay);

        public string RightIcon
        {
            get { return (string)GetValue(RightIconProperty); }
            set
            {
                // Uses the same ordinal, case-sensitive check as the left icon.
                if (string.Equals(RightIcon, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(RightIconProperty, value);
                OnPropertyChanged(nameof(RightIcon));
            }
        }

        public static readonly BindableProperty RightIconCommandProperty =
            BindableProperty.Create(nameof(RightIconCommand), typeof(ICommand), typeof(CustomTitleView), null, BindingMode.TwoWay);
        public ICommand RightIconCommand
        {
            get { return (ICommand)GetValue(RightIconCommandProperty); }
            set
            {
                // Uses the same null-tolerant equality as the left command.
                if (Equals(RightIconCommand, value))
                {
                    return;
                }

                SetValue(RightIconCommandProperty, value);
                OnPropertyChanged(nameof(RightIconCommand));
            }
        }
        #endregion

        #region Title
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(CustomTitleView), string.Empty, BindingMode.TwoWay);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set
            {
                // Null and an empty string are not equal here, so assigning null over the empty
                // default still stores and notifies.
                if (String.Equals(Title, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(TitleProperty, value);
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Defaults to TextAlignment.Start, so the title starts at the leading edge until a binding
        /// changes it.
        /// </summary>
        public static readonly BindableProperty TitleHorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(TitleHorizontalTextAlignment), typeof(TextAlignment), typeof(CustomTitleView), TextAlignment.Start, BindingMode.TwoWay);
        public TextAlignment TitleHorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(TitleHorizontalTextAlignmentProperty); }
            set
            {
                // Enum values compare directly, so setting the current alignment again does
                // nothing.
                if (TitleHorizontalTextAlignment == value)
                {
                    return;
                }

                SetValue(TitleHorizontalTextAlignmentProperty, value);
                OnPropertyChanged(nameof(TitleHorizontalTextAlignment));
            }
        }
        #endregion
    }
}
