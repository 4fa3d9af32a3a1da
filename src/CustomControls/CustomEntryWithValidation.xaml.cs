/*
 * A labelled text-entry control that keeps its settings in bindable properties and copies each
 * change into the inner Entry, label, frame and password button declared in its XAML. The
 * caller-facing Text is kept in step with the inner Entry two ways: by a two-way binding set up in
 * the constructor and by a property-changed callback. Validation selects the rule set. TextChanged
 * checks Email input and formats Time input on each keystroke, and Unfocused checks Email,
 * Password, Username and WcaId input once the field loses focus. Both handlers report problems by
 * setting HasError and filling ErrorMessageLabel, and HasError's callback recolours the frame and
 * shows or hides the message.
 */
using Elmezo.Entity.Enums;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    public partial class CustomEntryWithValidation : StackLayout
    {
        /// <summary>
        /// Pushed into TitleLabel by TitlePropertyChanged; a null Title is ignored there, so the
        /// label keeps its previous text.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(CustomEntryWithValidation),
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: TitlePropertyChanged);

        /// <summary>
        /// Only Time changes the inner Entry, through ValidationPropertyChanged. The other values
        /// only pick the branch run by the TextChanged and Unfocused handlers.
        /// </summary>
        public static readonly BindableProperty ValidationProperty =
            BindableProperty.Create(nameof(Validation), typeof(ValidationEnum), typeof(CustomEntryWithValidation),
                ValidationEnum.None, BindingMode.TwoWay, propertyChanged: ValidationPropertyChanged);

        /// <summary>
        /// Drives both the inner Entry's masking and the visibility of the peek button, so the
        /// button only appears for password fields.
        /// </summary>
        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(CustomEntryWithValidation),
                false, BindingMode.TwoWay, propertyChanged: IsPasswordPropertyChanged);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomEntryWithValidation),
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: TextPropertyChanged);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CustomEntryWithValidation),
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: PlaceholderPropertyChanged);

        /// <summary>
        /// Defaults to Start and is copied into the inner Entry whenever it changes.
        /// </summary>
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(CustomEntryWithValidation),
                TextAlignment.Start, BindingMode.TwoWay, propertyChanged: HorizontalTextAlignmentPropertyChanged);

        /// <summary>
        /// Has no change callback, so this value is not copied into the inner Entry. The Time
        /// branch of ValidationPropertyChanged sets the inner Entry's length limit itself.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(CustomEntryWithValidation), 255, BindingMode.TwoWay);

        /// <summary>
        /// Set by the validation handlers; its callback is the only code that recolours the frame
        /// and shows, hides or clears the error label.
        /// </summary>
        public static readonly BindableProperty HasErrorProperty =
            BindableProperty.Create(nameof(HasError), typeof(bool), typeof(CustomEntryWithValidation),
                false, BindingMode.TwoWay, propertyChanged: HasErrorPropertyChanged);

        /// <summary>
        /// Gives callers direct access to the inner entry; assigned once in the constructor after
        /// the XAML tree exists.
        /// </summary>
        public readonly Entry Entry;

        public string Title
        {
            get => (string) GetValue(TitleProperty);
            set
            {
                // Returning early on an unchanged value avoids a redundant SetValue and change
                // notification. The same guard is used by every setter below.
                if (Title == value)
                    return;
                SetValue(TitleProperty, value);
                OnPropertyChanged();
            }
        }

        public ValidationEnum Validation
        {
            get => (ValidationEnum) GetValue(ValidationProperty);
            set
            {
                if (Validation == value)
                    return;
                SetValue(ValidationProperty, value);
                OnPropertyChanged();
            }
        }

        public bool IsPassword
        {
            get => (bool) GetValue(IsPasswordProperty);
            set
            {
                if (IsPassword == value)
                    return;
                SetValue(IsPasswordProperty, value);
                OnPropertyChanged();
            }
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set
            {
                if (Text == value)
                    return;
                SetValue(TextProperty, value);
                OnPropertyChanged();
            }
        }

        public string Placeholder
        {
            get => (string) GetValue(PlaceholderProperty);
            set
            {
                if (Placeholder == value)
                    return;
                SetValue(PlaceholderProperty, value);
                OnPropertyChanged();
            }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get => (TextAlignment) GetValue(HorizontalTextAlignmentProperty);
            set
            {
                if (HorizontalTextAlignment == value)
                    return;
                SetValue(HorizontalTextAlignmentProperty, value);
                OnPropertyChanged();
            }
        }

        public int MaxLength
        {
            get => (int) GetValue(MaxLengthProperty);
            set
            {
                if (MaxLength == value)
                    return;
                SetValue(MaxLengthProperty, value);
                OnPropertyChanged();
            }
        }

        public bool HasError
        {
            get => (bool) GetValue(HasErrorProperty);
            set
            {
                if (HasError == value)
                    return;
                SetValue(HasErrorProperty, value);
                OnPropertyChanged();
            }
        }

        public CustomEntryWithValidation()
        {
            InitializeComponent();
            // The binding has to be created after InitializeComponent, because CustomEntry only
            // exists once the XAML is loaded. Typing then flows back into Text, and Text set from
            // outside flows into the entry.
            CustomEntry.SetBinding(Entry.TextProperty,
                new Binding {Path = "Text", Source = this, Mode = BindingMode.TwoWay});
            Entry = CustomEntry;
        }

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null new value is skipped. This means clearing a property to null leaves the child
            // control showing its last value; the same guard is used by the other callbacks.
            if (newValue == null) return;

            if (!(bindable is CustomEntryWithValidation customEntryWithValidation))
                return;

            customEntryWithValidation.TitleLabel.Text = newValue.ToString();
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;

            if (!(bindable is CustomEntryWithValidation customEntryWithValidation))
                return;

            // Repeats what the two-way binding does. Assigning an equal string to Entry.Text does
            // not raise TextChanged again.
            customEntryWithValidation.CustomEntry.Text = newValue.ToString();
        }

        private static void IsPasswordPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;

            if (!(bindable is CustomEntryWithValidation customEntryWithValidation))
                return;

            // The value is boxed as a bool, so ToString gives "True" or "False", which bool.Parse
            // reads back.
            customEntryWithValidation.CustomEntry.IsPassword = bool.Parse(newValue.ToString());
            customEntryWithValidation.PasswordPeekerButton.IsVisible = bool.Parse(newValue.ToString());
        }

        private static void PlaceholderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;

            if (!(bindable is CustomEntryWithValidation customEntryWithValidation))
                return;

            customEntryWithValidation.CustomEntry.Placeholder = newValue.ToString();
        }

        private static void HorizontalTextAlignmentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;

            if (!(bindable is CustomEntryWithValidation customEntryWithValidation))
                return;

            customEntryWithValidation.CustomEntry.HorizontalTextAlignment = (TextAlignment)newValue;
        }

        private static void ValidationPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;

            if (!(bindable is CustomEntryWithValidation customEntryWithValidation))
                return;

            // Reads the property rather than newValue; both are the same by the time the callback
            // runs. Only Time is handled, and switching away from Time later leaves the numeric
            // keyboard and the 8-character limit in place.
            if (customEntryWithValidation.Validation == ValidationEnum.Time)
            {
                customEntryWithValidation.CustomEntry.Keyboard = Keyboard.Numeric;
                // Eight characters is exactly the longest text the Time formatter produces, such
                // as "12:34.56".
                customEntryWithValidation.CustomEntry.MaxLength = 8;
            }
        }

        private static void HasErrorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;

            bool showError;

            // A non-bool value is ignored, which leaves the frame colour and label unchanged.
            if (newValue is bool)
                showError = (bool) newValue;
            else
                return;

            if (!(bindable is CustomEntryWithValidation customEntryWithValidation))
                return;

            if (showError)
            {
                // The message text is not set here; callers assign ErrorMessageLabel.Text right
                // after setting HasError to true.
                customEntryWithValidation.EntryFrame.BorderColor = Color.FromHex("D95C5C");
                customEntryWithValidation.ErrorMessageLabel.IsVisible = true;
            }
            else
            {
                customEntryWithValidation.EntryFrame.BorderColor = Color.FromHex("D3D3D3");
                // Clearing the text when HasError goes false means a later error never shows a
                // stale message.
                customEntryWithValidation.ErrorMessageLabel.Text = string.Empty;
                customEntryWithValidation.ErrorMessageLabel.IsVisible = false;
            }
        }

        /// <summary>
        /// Runs when the entry loses focus and applies the rules that only make sense on a finished
        /// value. For every rule, empty or whitespace-only input counts as no error, so optional
        /// fields can be left blank.
        /// </summary>
        void CustomEntry_Unfocused(object sender, EventArgs e)
        {
            if (!(sender is CustomEntry customEntry))
                return;

            switch (Validation)
            {
                case ValidationEnum.Email:
                    string emailValue = customEntry.Text;
                    if (string.IsNullOrWhiteSpace(emailValue))
                    {
                        HasError = false;
                        return;
                    }
                    if (!IsValidEmail(emailValue))
                    {
                        HasError = true;
                        ErrorMessageLabel.Text = "Email is not valid";
                        return;
                    }
                    else
                    {
                        HasError = false;
                        return;
                    }
                // Only the length is checked: at least 6 characters, so "abcde" fails and "abcdef"
                // passes.
                case ValidationEnum.Password:
                    string passwordValue = customEntry.Text;
                    if (string.IsNullOrWhiteSpace(passwordValue))
                    {
                        HasError = false;
                        return;
                    }
                    if (passwordValue.Length < 6)
                    {
                        HasError = true;
                        ErrorMessageLabel.Text = "Password should contain at least 6 characters";
                        return;
                    }
                    else
                    {
                        HasError = false;
                        return;
                    }
                case ValidationEnum.Username:
                    string nicknameValue = customEntry.Text;
                    if (string.IsNullOrWhiteSpace(nicknameValue))
                    {
                        HasError = false;
                        return;
                    }
                    // The length is checked before the character set, so "ab!" reports the length
                    // message rather than the character message.
                    if (nicknameValue.Length < 3 || nicknameValue.Length > 30)
                    {
                        HasError = true;
                        ErrorMessageLabel.Text = "Nickname should be 3-30 characters";
                        return;
                    }
                    // The class has ASCII letters and digits only, so accented letters and
                    // underscores fail.
                    if (!Regex.IsMatch(nicknameValue, @"^[a-zA-Z0-9]+$"))
                    {
                        HasError = true;
                        ErrorMessageLabel.Text = "Only letters and numbers are allowed";
                        return;
                    }
                    else
                    {
                        HasError = false;
                        return;
                    }
                case ValidationEnum.WcaId:
                    string wcaIdValue = customEntry.Text;
                    if (string.IsNullOrWhiteSpace(wcaIdValue))
                    {
                        HasError = false;
                        return;
                    }
                    // Expected shape is 4 digits, 4 letters, 2 digits. The length test comes first
                    // so the Substring calls below cannot run past the end.
                    if (wcaIdValue.Length != 10)
                    {
                        HasError = true;
                        ErrorMessageLabel.Text = "WCA ID is not valid";
                        return;
                    }
                    bool isFirstFourIntegers = int.TryParse(wcaIdValue.Substring(0, 4), out var integer);
                    bool isSecondFourLetters = Regex.IsMatch(wcaIdValue.Substring(4, 4), @"^[a-zA-Z]+$");
                    bool isLastTwoIntegers = int.TryParse(wcaIdValue.Substring(8, 2), out integer);
                    if (!isFirstFourIntegers || !isLastTwoIntegers || !isSecondFourLetters)
                    {
                        HasError = true;
                        ErrorMessageLabel.Text = "WCA ID is not valid";
                        return;
                    }
                    else
                    {
                        HasError = false;
                        return;
                    }
            }
        }

        /// <summary>
        /// Runs on every keystroke and on each programmatic change to the inner entry's text,
        /// including the reformatting done in the Time branch.
        /// </summary>
        private void CustomEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is CustomEntry customEntry))
                return;

            if (string.IsNullOrWhiteSpace(customEntry.Text))
            {
                HasError = false;
                return;
            }

            // HasError is reset before any checks run. A value that was in error and is still in
            // error therefore passes through false, which clears the old message before a new one
            // is written.
            HasError = false;

            switch (Validation)
            {
                case ValidationEnum.Email:
                    // Spaces are flagged while typing; the full address check waits for Unfocused.
                    if (customEntry.Text.Contains(" ")) 
                    {
                        HasError = true;
                        ErrorMessageLabel.Text = "Spaces are not allowed";
                        return;
                    }
                    break;
                case ValidationEnum.Time:
                    if (string.IsNullOrWhiteSpace(customEntry.Text))
                        break;

                    // "DNF" is let through unformatted. Without this check, its letters would turn
                    // it into an error below.
                    if (customEntry.Text == "DNF")
                        break;

                    // Separators are stripped so the digits can be placed again from scratch.
                    // Because the formatted result strips back to the same digits, the TextChanged
                    // raised by the reassignment settles without changing the text again, as in
                    // "1.23" to "123" to "1.23".
                    string inputText = customEntry.Text.Replace(":", string.Empty).Replace(".", string.Empty).Replace(" ", string.Empty);
                    // Any ASCII letter turns the input into "000", which trims to an empty string.
                    // The field then becomes "0.00" with HasError set.
                    inputText = Regex.IsMatch(inputText, @"[a-zA-Z]") ? "000" : inputText;
                    HasError = inputText == "000" ? true : false;

                    // Leading zeros are trimmed so that deleting digits shifts the value right.
                    // For example, "0.056" gives "0056" and then "56", which is shown as "0.56".
                    string output = inputText.TrimStart('0');
                    int length = output.Length;

                    // Typed digits that come to zero, such as a single "0" or digits deleted back
                    // to zeros, empty the field, which then shows no error.
                    if (length == 0 && !HasError)
                    {
                        customEntry.Text = string.Empty;
                        break;
                    }

                    if (length <= 2)
                    {
                        // One or two digits become hundredths: "5" gives "0.05" and "56" gives
                        // "0.56".
                        customEntry.Text = "0." + output.PadLeft(2, '0');
                    }

                    else if (length <= 4)
                    {
                        // The first two digits are only checked as seconds when there are four of
                        // them. "567" shows as "5.67" unchecked, and "7500" shows as "75.00" with
                        // the seconds error.
                        int seconds = int.Parse(output.Substring(0, 2));

                        customEntry.Text = output.Substring(0, length - 2) + "." + output.Substring(length - 2);

                        if (length == 4 && seconds > 59)
                        {
                            HasError = true;
                            ErrorMessageLabel.Text = "Seconds should be 59 or below only.";
                        }
                    }

                    else if (length <= 6)
                    {
                        int minutes = int.Parse(output.Substring(0, 2));
                        // The last four digits become seconds and hundredths, and anything before
                        // them becomes minutes. "12345" gives "1:23.45" and "123456" gives
                        // "12:34.56".
                        customEntry.Text = output.Substring(0, length - 4) + ":" + output.Substring(length - 4, 2) + "." + output.Substring(length - 2);
                        // The seconds start at index 1 for five digits and at index 2 for six, so
                        // they are the two digits just before the hundredths. For "12345", seconds
                        // = 23.
                        int seconds = length != 6 ? int.Parse(output.Substring(1, 2)) : int.Parse(output.Substring(2, 2));

                        if (seconds > 59)
                        {
                            HasError = true;
                            ErrorMessageLabel.Text = "Seconds should be 59 or below only.";
                            break;
                        }
                        // With five digits the first two digits span both minutes and seconds, so
                        // minutes are only checked for six digits: "123456" gives minutes = 12.
                        if (length == 6 && minutes > 59)
                        {
                            HasError = true;
                            ErrorMessageLabel.Text = "Minutes should be 59 or below only.";
                            break;
                        }
                    }
                    break;

                case ValidationEnum.None:
                    break;
                case ValidationEnum.Password:
                    break;
                case ValidationEnum.Username:
                    break;
                case ValidationEnum.WcaId:
                    break;
            }
        }

        /// <summary>
        /// Two steps: the part after the first "@" is turned into its ASCII (punycode) form by
        /// IdnMapping, then the result is matched against a loose shape. Any timeout or argument
        /// error during either step returns false rather than throwing.
        /// </summary>
        bool IsValidEmail(string email)
        {
            string DomainMapper(Match match)
            {
                var idn = new IdnMapping();

                var domainName = idn.GetAscii(match.Groups[2].Value);

                return match.Groups[1].Value + domainName;
            }

            try
            {
                // The regex captures "@" and everything after it. DomainMapper keeps the "@" and
                // replaces the rest with IdnMapping.GetAscii's output, so non-ASCII domains can
                // pass the ASCII-only shape check below.
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper,
                                      RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            try
            {
                return Regex.IsMatch(email,
                                     @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                                     RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Only the inner entry's masking is flipped. IsPassword itself keeps its value, so the
        /// peek button stays visible.
        /// </summary>
        private void PasswordPeekerButton_Tapped(object sender, EventArgs e) =>
            CustomEntry.IsPassword = !CustomEntry.IsPassword;
    }
}
