/*
 * Implements a Frame-based button that shows a text label, a loading spinner, or a check or cross
 * icon, depending on a bindable status. Each change to ButtonStatus runs
 * ButtonStatusPropertyChanged. That callback switches the visibility of three child elements,
 * defined in XAML, and then plays one combined animation that resizes the frame's width and fades
 * those children. The children exist only after InitializeComponent has run in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSubButtonWithSuccessIndicator : Frame
    {
        public enum ButtonStatusEnum
        {
            Initialized,
            Fail,
            Success,
            Loading
        }

        public ButtonStatusEnum ButtonStatus
        {
            get { return ((ButtonStatusEnum)GetValue(ButtonStatusProperty)); }
            set
            {
                // Assigning the current value again returns early, so no SetValue call and no
                // change notification happen.
                if (ButtonStatus == value) return;
                SetValue(ButtonStatusProperty, value);
                OnPropertyChanged(nameof(ButtonStatus));
            }
        }
        /// <summary>
        /// Starts as Initialized. Because the binding mode is TwoWay, statuses set on the control
        /// flow back to a bound source, and every change invokes ButtonStatusPropertyChanged.
        /// </summary>
        public static readonly BindableProperty ButtonStatusProperty =
                   BindableProperty.Create(nameof(ButtonStatus), typeof(ButtonStatusEnum), typeof(CustomSubButtonWithSuccessIndicator), ButtonStatusEnum.Initialized, defaultBindingMode: BindingMode.TwoWay, propertyChanged: ButtonStatusPropertyChanged);

        public CustomSubButtonWithSuccessIndicator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The callback reads the status through subButton.ButtonStatus rather than newValue; by
        /// the time it runs, the stored value is already the new one.
        /// </summary>
        private static void ButtonStatusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var subButton = bindable as CustomSubButtonWithSuccessIndicator;
            if (subButton == null) return;

            var animation = new Animation();

            // Visibility is switched before the animation starts. Children hidden here disappear
            // at once, so their fade-outs are never seen, and only the fade-in of the newly
            // visible child shows.
            switch (subButton.ButtonStatus)
            {
                case ButtonStatusEnum.Loading:
                    subButton.activityIndicator.IsVisible = true;
                    subButton.fontAwesomeIcon.IsVisible = false;
                    subButton.buttonText.IsVisible = false;

                    // Loading collapses the width from 500 to 50 around the spinner. The start
                    // value is fixed, so the frame jumps to 500 first, whatever its current width.
                    animation.Add(0, 1, new Animation(v => subButton.WidthRequest = v, 500, 50));
                    // The opacity tweens start from each child's current opacity, so a fade that
                    // was cut off continues from where it stopped.
                    animation.Add(0, 1, new Animation(v => subButton.activityIndicator.Opacity = v, subButton.activityIndicator.Opacity, 1));
                    animation.Add(0, 1, new Animation(v => subButton.buttonText.Opacity = v, subButton.buttonText.Opacity, 0));
                    animation.Add(0, 1, new Animation(v => subButton.fontAwesomeIcon.Opacity = v, subButton.fontAwesomeIcon.Opacity, 0));
                    break;

                case ButtonStatusEnum.Success:
                    subButton.activityIndicator.IsVisible = false;
                    subButton.fontAwesomeIcon.IsVisible = true;
                    subButton.buttonText.IsVisible = false;

                    // The icon glyph is looked up in the application-wide resources, so the key
                    // must be defined there.
                    subButton.fontAwesomeIcon.Text = Application.Current.Resources["fa-check"].ToString();

                    animation.Add(0, 1, new Animation(v => subButton.fontAwesomeIcon.Opacity = v, subButton.fontAwesomeIcon.Opacity, 1));
                    // Success, Fail and the default case all widen from 50 to 500, assuming the
                    // frame was collapsed by Loading.
                    animation.Add(0, 1, new Animation(v => subButton.WidthRequest = v, 50, 500));
                    animation.Add(0, 1, new Animation(v => subButton.activityIndicator.Opacity = v, subButton.activityIndicator.Opacity, 0));
                    animation.Add(0, 1, new Animation(v => subButton.buttonText.Opacity = v, subButton.buttonText.Opacity, 0));
                    break;

                case ButtonStatusEnum.Fail:
                    subButton.activityIndicator.IsVisible = false;
                    subButton.fontAwesomeIcon.IsVisible = true;
                    subButton.buttonText.IsVisible = false;

                    subButton.fontAwesomeIcon.Text = Application.Current.Resources["fa-times"].ToString();

                    animation.Add(0, 1, new Animation(v => subButton.fontAwesomeIcon.Opacity = v, subButton.fontAwesomeIcon.Opacity, 1));
                    animation.Add(0, 1, new Animation(v => subButton.WidthRequest = v, 50, 500));
                    animation.Add(0, 1, new Animation(v => subButton.activityIndicator.Opacity = v, subButton.activityIndicator.Opacity, 0));
                    animation.Add(0, 1, new Animation(v => subButton.buttonText.Opacity = v, subButton.buttonText.Opacity, 0));
                    break;

                // Covers Initialized, the only enum member without its own case, and restores the
                // text label.
                default:
                    subButton.activityIndicator.IsVisible = false;
                    subButton.fontAwesomeIcon.IsVisible = false;
                    subButton.buttonText.IsVisible = true;

                    animation.Add(0, 1, new Animation(v => subButton.WidthRequest = v, 50, 500));
                    animation.Add(0, 1, new Animation(v => subButton.buttonText.Opacity = v, subButton.buttonText.Opacity, 1));
                    animation.Add(0, 1, new Animation(v => subButton.activityIndicator.Opacity = v, subButton.activityIndicator.Opacity, 0));
                    animation.Add(0, 1, new Animation(v => subButton.fontAwesomeIcon.Opacity = v, subButton.fontAwesomeIcon.Opacity, 0));
                    break;
            }

            // Commits under a fixed name on this control with a 30 ms frame rate, a 500 ms length
            // and SpringIn easing, so every status change reuses the same animation handle.
            animation.Commit(subButton, "ButtonAnimation", 30, 500, Easing.SpringIn);
        }
    }
}
