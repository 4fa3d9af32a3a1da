using Elmezo.CustomControls;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : ContentView
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the layout in code; all binding paths resolve against the inherited
        /// BindingContext.
        /// </summary>
        private void InitializeComponent()
        {
            var invertedBoolConverter = new InvertedBoolConverter();

            var scrambleLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            scrambleLabel.SetBinding(Label.FontSizeProperty, "ScrambleTextSize");
            scrambleLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPlayerSolving", converter: invertedBoolConverter);
            scrambleLabel.SetBinding(Label.TextProperty, "Scramble");

            var timerLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            timerLabel.SetBinding(Label.FontSizeProperty, "TimerTextSize");
            timerLabel.SetBinding(Label.TextProperty, "TimerText");
            timerLabel.SetBinding(Label.TextColorProperty, "TimerTextColor");

            var scrambleCover = new BoxView { Color = Color.Gray };
            scrambleCover.SetBinding(VisualElement.IsVisibleProperty, "IsScrambleCoverVisible");

            var scrambleArea = new Grid();
            scrambleArea.Children.Add(scrambleLabel);
            scrambleArea.Children.Add(scrambleCover);

            var stopTimerButton = new Button { Text = "Stop" };
            stopTimerButton.SetBinding(VisualElement.IsVisibleProperty, "IsStartButtonVisible", converter: invertedBoolConverter);
            stopTimerButton.SetBinding(Button.CommandProperty, "StopTimerCommand");

            var startButton = new Button { Text = "Start" };
            startButton.SetBinding(VisualElement.IsVisibleProperty, "IsStartButtonVisible");
            startButton.SetBinding(Button.CommandProperty, "ShowScrambleCommand");
            startButton.SetBinding(VisualElement.IsEnabledProperty, "IsScrambleCoverVisible");

            var submitScoreButton = new Button { Text = "Submit" };
            submitScoreButton.SetBinding(Button.CommandProperty, "SubmitScoreCommand");
            submitScoreButton.SetBinding(VisualElement.IsEnabledProperty, "IsSubmitScoreEnabled");
            submitScoreButton.SetBinding(VisualElement.IsVisibleProperty, "IsSubmitScoreButtonVisible");

            var eventNameLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            eventNameLabel.SetBinding(Label.TextProperty, "CurrentRound.EventNameCode");

            var scrambleStateTapGesture = new TapGestureRecognizer();
            scrambleStateTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "CurrentRound");

            var scramblePreviewLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 10,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            scramblePreviewLabel.SetBinding(Label.TextProperty, "Scramble");

            scrambleStateTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateToScrambleStatePopUpPageCommand");

            var scrambleStateView = new StackLayout();
            scrambleStateView.SetBinding(VisualElement.IsVisibleProperty, "IsScrambleStateVisible");
            scrambleStateView.SetBinding(VisualElement.IsEnabledProperty, "IsStartButtonVisible");
            scrambleStateView.Children.Add(eventNameLabel);
            scrambleStateView.Children.Add(scramblePreviewLabel);
            scrambleStateView.GestureRecognizers.Add(scrambleStateTapGesture);

            var manualInputButton = new Button { Text = "Enter time" };
            manualInputButton.SetBinding(VisualElement.IsVisibleProperty, "IsStartButtonVisible");
            manualInputButton.SetBinding(VisualElement.IsEnabledProperty, "IsManualTimeInputSettingEnabled");
            manualInputButton.SetBinding(Button.CommandProperty, "DisplayManualTimeInputCommand");

            var plusTwoButton = new Button { Text = "+2" };
            plusTwoButton.SetBinding(VisualElement.IsVisibleProperty, "IsUndoButtonVisible", converter: invertedBoolConverter);
            plusTwoButton.SetBinding(Button.CommandProperty, "AddPlusTwoCommand");

            var undoButton = new Button { Text = "Undo" };
            undoButton.SetBinding(VisualElement.IsVisibleProperty, "IsUndoButtonVisible");
            undoButton.SetBinding(Button.CommandProperty, "UndoPenaltyCommand");

            var dnfButton = new Button { Text = "DNF" };
            dnfButton.SetBinding(VisualElement.IsVisibleProperty, "IsUndoButtonVisible", converter: invertedBoolConverter);
            dnfButton.SetBinding(Button.CommandProperty, "AddDnfCommand");

            var penaltyView = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            penaltyView.SetBinding(VisualElement.IsVisibleProperty, "IsSubmitScoreButtonVisible");
            penaltyView.Children.Add(plusTwoButton);
            penaltyView.Children.Add(undoButton);
            penaltyView.Children.Add(dnfButton);

            var hideManualInputButton = new Button { Text = "Cancel" };
            hideManualInputButton.SetBinding(Button.CommandProperty, "HideManualTimeInputCommand");

            var manualInputErrorLabel = new Label
            {
                Text = "Invalid time",
                TextColor = Color.Red,
                HorizontalTextAlignment = TextAlignment.Center
            };
            manualInputErrorLabel.SetBinding(VisualElement.IsVisibleProperty, "IsSubmitManualTimeInputError");

            manualTimeInputEntry = new CustomEntryWithValidation();
            manualTimeInputEntry.SetBinding(Entry.TextProperty, "TimeEntered");

            manualInputView = new StackLayout();
            manualInputView.SetBinding(VisualElement.IsVisibleProperty, "IsManualTimeInputVisible");
            manualInputView.Children.Add(hideManualInputButton);
            manualInputView.Children.Add(manualInputErrorLabel);
            manualInputView.Children.Add(manualTimeInputEntry);

            var root = new StackLayout { Padding = 10, Spacing = 10 };
            root.Children.Add(scrambleArea);
            root.Children.Add(scrambleStateView);
            root.Children.Add(timerLabel);
            root.Children.Add(stopTimerButton);
            root.Children.Add(startButton);
            root.Children.Add(manualInputButton);
            root.Children.Add(submitScoreButton);
            root.Children.Add(penaltyView);
            root.Children.Add(manualInputView);

            Content = root;
        }
    }
}
