/*
 * Builds the timer screen in code, binding controls to view-model properties and commands.
 */
using Elmezo.CustomControls;
using Elmezo.Entity.Enums;
using Prism.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Elmezo.Views
{
    public partial class MainView : ContentView
    {
        /// <summary>
        /// The manual-time overlay is added last so it covers the whole grid.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = Application.Current.Resources;
            var negateBoolConverter = (IValueConverter)resources["NegateBoolConverter"];

            EventToCommandBehavior CommandBehavior(string commandPath, string eventName)
            {
                var behavior = new EventToCommandBehavior { EventName = eventName };
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
                return behavior;
            }

            TapGestureRecognizer Tap(string commandPath)
            {
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
                return tap;
            }

            var layout = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) }
                },
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var scrambleLabel = new Label
            {
                Margin = new Thickness(20),
                FontFamily = "MontserratSemiBold",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)resources["ColorGray"],
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(scrambleLabel, 0);
            scrambleLabel.SetBinding(Label.FontSizeProperty, "ScrambleTextSize");
            scrambleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPlayerSolving", converter: negateBoolConverter));
            scrambleLabel.SetBinding(Label.TextProperty, "Scramble");
            layout.Children.Add(scrambleLabel);

            var timerTextLabel = new Label
            {
                Margin = new Thickness(20, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = "RobotoBold",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(timerTextLabel, 1);
            timerTextLabel.SetBinding(Label.FontSizeProperty, "TimerTextSize");
            timerTextLabel.SetBinding(Label.TextProperty, "TimerText");
            timerTextLabel.SetBinding(Label.TextColorProperty, "TimerTextColor");
            layout.Children.Add(timerTextLabel);

            var layoutTimerDisplay = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRowSpan(layoutTimerDisplay, 2);
            layoutTimerDisplay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsScrambleCoverVisible", converter: negateBoolConverter));
            var notReadyTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("CurrentAppUser.CurrentPlayer.PlayerStatus"),
                Value = "NotReady"
            };
            notReadyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            layoutTimerDisplay.Triggers.Add(notReadyTrigger);

            var stopTimerButton = new Button
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            stopTimerButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsStartButtonVisible", converter: negateBoolConverter));
            stopTimerButton.Behaviors.Add(CommandBehavior("StopTimerCommand", "Clicked"));
            layoutTimerDisplay.Children.Add(stopTimerButton);

            // Backgroud colorün tıklandığı yani süre başlayacağı zaman.
            var timerTextStartTimerButton = new Button
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            timerTextStartTimerButton.SetBinding(VisualElement.IsVisibleProperty, "IsStartButtonVisible");
            timerTextStartTimerButton.Behaviors.Add(CommandBehavior("ResetTimerCommand", "Pressed"));
            timerTextStartTimerButton.Behaviors.Add(CommandBehavior("StartTimerCommand", "Released"));
            layoutTimerDisplay.Children.Add(timerTextStartTimerButton);
            layout.Children.Add(layoutTimerDisplay);

            // Scramble ve state gösteren buton
            var showScrambleButton = new Button
            {
                Margin = new Thickness(20),
                BackgroundColor = (Color)resources["RoyalBlueMain"],
                CornerRadius = 6,
                FontFamily = "MontserratSemiBold",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Tap to see scramble",
                TextColor = (Color)resources["AccentColor"],
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(showScrambleButton, 0);
            showScrambleButton.SetBinding(Button.CommandProperty, "ShowScrambleCommand");
            showScrambleButton.SetBinding(VisualElement.IsVisibleProperty, "IsScrambleCoverVisible");
            layout.Children.Add(showScrambleButton);

            //Submit buttonu
            var submitButton = new CustomSubButton
            {
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.Center,
                Text = "Submit",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 200
            };
            Grid.SetRow(submitButton, 1);
            submitButton.SetBinding(Button.CommandProperty, "SubmitScoreCommand");
            submitButton.SetBinding(VisualElement.IsEnabledProperty, "IsSubmitScoreEnabled");
            submitButton.SetBinding(VisualElement.IsVisibleProperty, "IsSubmitScoreButtonVisible");
            layout.Children.Add(submitButton);

            //STATE VIEW ASIL
            var scrambleStateGrid = new Grid
            {
                Margin = new Thickness(20),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) }
                },
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(scrambleStateGrid, 0);
            Grid.SetRowSpan(scrambleStateGrid, 2);
            scrambleStateGrid.SetBinding(VisualElement.IsVisibleProperty, "IsScrambleStateVisible");

            // State cover ve timer back color alanı
            var layoutScrambleStateLeftCover = new Button
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            layoutScrambleStateLeftCover.SetBinding(VisualElement.IsVisibleProperty, "IsStartButtonVisible");
            layoutScrambleStateLeftCover.Behaviors.Add(CommandBehavior("ResetTimerCommand", "Pressed"));
            layoutScrambleStateLeftCover.Behaviors.Add(CommandBehavior("StartTimerCommand", "Released"));
            scrambleStateGrid.Children.Add(layoutScrambleStateLeftCover);

            var puzzleStateContainer = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(puzzleStateContainer, 1);
            var puzzleStateView = new PuzzleStateView
            {
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 100
            };
            puzzleStateView.SetBinding(PuzzleStateView.PuzzleProperty, "CurrentRound.EventNameCode");
            puzzleStateView.SetValue(PuzzleStateView.PuzzleDimensionsProperty, 100);
            puzzleStateView.SetValue(PuzzleStateView.PuzzleViewProperty, PuzzleViewEnum.Flat);
            puzzleStateView.SetBinding(PuzzleStateView.ScrambleProperty, "Scramble");
            puzzleStateContainer.Children.Add(puzzleStateView);
            var puzzleStateTapArea = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            puzzleStateTapArea.GestureRecognizers.Add(Tap("NavigateToScrambleStatePopUpPageCommand"));
            puzzleStateContainer.Children.Add(puzzleStateTapArea);
            scrambleStateGrid.Children.Add(puzzleStateContainer);

            var layoutScrambleStateRightCover = new Button
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(layoutScrambleStateRightCover, 2);
            layoutScrambleStateRightCover.SetBinding(VisualElement.IsVisibleProperty, "IsStartButtonVisible");
            layoutScrambleStateRightCover.Behaviors.Add(CommandBehavior("ResetTimerCommand", "Pressed"));
            layoutScrambleStateRightCover.Behaviors.Add(CommandBehavior("StartTimerCommand", "Released"));
            scrambleStateGrid.Children.Add(layoutScrambleStateRightCover);

            var layoutScrambleStateFrame = new Frame
            {
                BackgroundColor = Color.Transparent,
                BorderColor = (Color)resources["RoyalBlueMain"],
                CornerRadius = 20,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(layoutScrambleStateFrame, 2);
            layoutScrambleStateFrame.SetBinding(VisualElement.IsVisibleProperty, "IsManualTimeInputSettingEnabled");
            layoutScrambleStateFrame.GestureRecognizers.Add(Tap("DisplayManualTimeInputCommand"));
            var layoutScrambleStateFrameContent = new StackLayout();
            var layoutScrambleStateAddTimeIcon = new FontAwesomeIcon
            {
                FontSize = (double)resources["FontSizeLarge"],
                HorizontalOptions = LayoutOptions.Center,
                Text = (string)resources["fa-stopwatch"],
                TextColor = (Color)resources["RoyalBlueMain"],
                VerticalOptions = LayoutOptions.Center
            };
            layoutScrambleStateFrameContent.Children.Add(layoutScrambleStateAddTimeIcon);
            var layoutScrambleStateAddTime = new Label
            {
                FontFamily = "MontserratSemiBold",
                FontSize = (double)resources["FontSizeMicro"],
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "ADD TIME",
                TextColor = (Color)resources["RoyalBlueMain"],
                VerticalTextAlignment = TextAlignment.Center
            };
            layoutScrambleStateFrameContent.Children.Add(layoutScrambleStateAddTime);
            layoutScrambleStateFrame.Content = layoutScrambleStateFrameContent;
            scrambleStateGrid.Children.Add(layoutScrambleStateFrame);
            layout.Children.Add(scrambleStateGrid);

            var layoutScrambleStateTimer = new StackLayout
            {
                Padding = new Thickness(0, 150, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 50,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(layoutScrambleStateTimer, 1);
            layoutScrambleStateTimer.SetBinding(VisualElement.IsVisibleProperty, "IsSubmitScoreButtonVisible");

            var layoutScrambleStateTimerAddButtonPlusTwoContainer = new ContentView
            {
                HeightRequest = 42,
                WidthRequest = 42,
                Content = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "+2",
                    VerticalTextAlignment = TextAlignment.Center
                }
            };
            layoutScrambleStateTimerAddButtonPlusTwoContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUndoButtonVisible", converter: negateBoolConverter));
            layoutScrambleStateTimerAddButtonPlusTwoContainer.GestureRecognizers.Add(Tap("AddPlusTwoCommand"));
            layoutScrambleStateTimer.Children.Add(layoutScrambleStateTimerAddButtonPlusTwoContainer);

            var layoutScrambleStateTimerUndoContainer = new ContentView
            {
                HeightRequest = 42,
                WidthRequest = 42,
                Content = new FontAwesomeIcon
                {
                    FontSize = 30,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = (string)resources["fa-undo"],
                    TextColor = (Color)resources["RoyalBlueSecondary"],
                    VerticalOptions = LayoutOptions.Center
                }
            };
            layoutScrambleStateTimerUndoContainer.SetBinding(VisualElement.IsVisibleProperty, "IsUndoButtonVisible");
            layoutScrambleStateTimerUndoContainer.GestureRecognizers.Add(Tap("UndoPenaltyCommand"));
            layoutScrambleStateTimer.Children.Add(layoutScrambleStateTimerUndoContainer);

            var layoutScrambleStateTimerDnfContainer = new ContentView
            {
                HeightRequest = 42,
                WidthRequest = 42,
                Content = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "DNF",
                    VerticalTextAlignment = TextAlignment.Center
                }
            };
            layoutScrambleStateTimerDnfContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUndoButtonVisible", converter: negateBoolConverter));
            layoutScrambleStateTimerDnfContainer.GestureRecognizers.Add(Tap("AddDnfCommand"));
            layoutScrambleStateTimer.Children.Add(layoutScrambleStateTimerDnfContainer);
            layout.Children.Add(layoutScrambleStateTimer);

            //////Manual Time input
            var layoutScrambleManualTimeInputContainer = new StackLayout
            {
                BackgroundColor = new Color(0, 0, 0, 0.501960813999176)
            };
            Grid.SetRowSpan(layoutScrambleManualTimeInputContainer, 2);
            layoutScrambleManualTimeInputContainer.SetBinding(VisualElement.IsVisibleProperty, "IsManualTimeInputVisible");

            var layoutScrambleManualTimeInputCover = new BoxView
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            layoutScrambleManualTimeInputCover.GestureRecognizers.Add(Tap("HideManualTimeInputCommand"));
            layoutScrambleManualTimeInputContainer.Children.Add(layoutScrambleManualTimeInputCover);

            var layoutScrambleManualTimeInputFrameContainer = new Frame
            {
                Margin = new Thickness(20, 0),
                Padding = new Thickness(10),
                CornerRadius = 20,
                HeightRequest = 190,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 400
            };
            var layoutScrambleManualTimeInputContainerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var layoutScrambleManualTimeInputAddTimeLabel = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                FontFamily = "MontserratSemiBold",
                FontSize = (double)resources["FontSizeBody"],
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Add Time",
                TextColor = (Color)resources["ColorGray"]
            };
            Grid.SetColumnSpan(layoutScrambleManualTimeInputAddTimeLabel, 2);
            layoutScrambleManualTimeInputContainerGrid.Children.Add(layoutScrambleManualTimeInputAddTimeLabel);

            var timeInputEntry = new CustomEntryWithValidation();
            Grid.SetColumnSpan(timeInputEntry, 2);
            timeInputEntry.SetBinding(CustomEntryWithValidation.HasErrorProperty, "IsSubmitManualTimeInputError");
            timeInputEntry.SetValue(CustomEntryWithValidation.HorizontalTextAlignmentProperty, TextAlignment.Center);
            timeInputEntry.SetBinding(CustomEntryWithValidation.TextProperty, new Binding("TimeEntered", BindingMode.TwoWay));
            timeInputEntry.SetValue(CustomEntryWithValidation.ValidationProperty, ValidationEnum.Time);
            layoutScrambleManualTimeInputContainerGrid.Children.Add(timeInputEntry);

            var layoutScrambleManualTimeInputDnf = new CustomSubButton
            {
                BackgroundColor = new Color(0.8509804010391235, 0.3607843220233917, 0.3607843220233917, 1),
                HorizontalOptions = LayoutOptions.Start,
                Text = "DNF",
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 100
            };
            Grid.SetRow(layoutScrambleManualTimeInputDnf, 2);
            layoutScrambleManualTimeInputDnf.SetBinding(Button.CommandProperty, "AddManualDNFCommand");
            layoutScrambleManualTimeInputContainerGrid.Children.Add(layoutScrambleManualTimeInputDnf);

            var layoutScrambleManualTimeInputSubmitContainerFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = (Color)resources["RoyalBlueSecondary"],
                CornerRadius = 20,
                HasShadow = false,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(layoutScrambleManualTimeInputSubmitContainerFrame, 2);
            Grid.SetColumn(layoutScrambleManualTimeInputSubmitContainerFrame, 1);
            layoutScrambleManualTimeInputSubmitContainerFrame.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsSubmitManualTimeInputError", converter: negateBoolConverter));
            var submitTap = Tap("SubmitScoreCommand");
            submitTap.NumberOfTapsRequired = 2;
            layoutScrambleManualTimeInputSubmitContainerFrame.GestureRecognizers.Add(submitTap);

            var layoutScrambleManualTimeInputSubmitContainerLabel = new Label
            {
                FontFamily = "MontserratSemiBold",
                FontSize = (double)resources["FontSizeBody"],
                HorizontalOptions = LayoutOptions.Center,
                Text = "SUBMIT",
                TextColor = (Color)resources["AccentColor"],
                VerticalOptions = LayoutOptions.Center
            };
            var submitErrorTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsSubmitManualTimeInputError"),
                Value = "True"
            };
            submitErrorTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#08449a") });
            layoutScrambleManualTimeInputSubmitContainerLabel.Triggers.Add(submitErrorTrigger);
            layoutScrambleManualTimeInputSubmitContainerFrame.Content = layoutScrambleManualTimeInputSubmitContainerLabel;
            layoutScrambleManualTimeInputContainerGrid.Children.Add(layoutScrambleManualTimeInputSubmitContainerFrame);

            var doubleTapHintLabel = new Label
            {
                Margin = new Thickness(5),
                FontSize = (double)resources["FontSizeCaption"],
                HorizontalTextAlignment = TextAlignment.End,
                Text = "Double-tap to submit"
            };
            Grid.SetRow(doubleTapHintLabel, 3);
            Grid.SetColumnSpan(doubleTapHintLabel, 2);
            layoutScrambleManualTimeInputContainerGrid.Children.Add(doubleTapHintLabel);

            layoutScrambleManualTimeInputFrameContainer.Content = layoutScrambleManualTimeInputContainerGrid;
            layoutScrambleManualTimeInputContainer.Children.Add(layoutScrambleManualTimeInputFrameContainer);

            var layoutScrambleManualTimeInputHideArea = new BoxView
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            layoutScrambleManualTimeInputHideArea.GestureRecognizers.Add(Tap("HideManualTimeInputCommand"));
            layoutScrambleManualTimeInputContainer.Children.Add(layoutScrambleManualTimeInputHideArea);
            layout.Children.Add(layoutScrambleManualTimeInputContainer);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("manualInputView", layoutScrambleManualTimeInputContainer);
            if (layoutScrambleManualTimeInputContainer.StyleId == null)
            {
                layoutScrambleManualTimeInputContainer.StyleId = "manualInputView";
            }
            nameScope.RegisterName("manualTimeInputEntry", timeInputEntry);
            if (timeInputEntry.StyleId == null)
            {
                timeInputEntry.StyleId = "manualTimeInputEntry";
            }
            manualInputView = layoutScrambleManualTimeInputContainer;
            manualTimeInputEntry = timeInputEntry;

            Content = layout;
        }
    }
}
