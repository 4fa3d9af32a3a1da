/*
 * Draws a puzzle scramble by loading a local HTML page into a WebView and running a JavaScript
 * drawScram call on it. A change to Puzzle, PuzzleDimensions, Scramble or PuzzleView triggers
 * DrawScramble, which picks the HTML asset and builds the script from the current property values.
 * The script is stored in _scriptToExecute. It is run after a 200 ms delay on the main thread, and
 * again by the Navigated handler each time a page finishes loading. All cube sizes share one page
 * and pass their edge count as an extra argument.
 */
using System;
using System.Threading.Tasks;
using Elmezo.Entity.Enums;
using Xamarin.Forms;
#pragma warning disable 1591

namespace Elmezo.CustomControls
{
    public partial class PuzzleStateView : ContentView 
    {
        /// <summary>
        /// Set only by InitCubePuzzleValues to the cube edge count, for example "3" for "333". It
        /// keeps its last value after a switch to a non-cube puzzle.
        /// </summary>
        private string _puzzleSize;
        private string _currentPuzzleView;
        /// <summary>
        /// Shared between DrawScramble and Webview_Navigated. The handler evaluates whatever was
        /// built last, so a load that completes after a later property change runs the newer
        /// script.
        /// </summary>
        private string _scriptToExecute;

        public PuzzleStateView()
        {
            InitializeComponent();
            // Setting Source starts a navigation, and the delayed Eval in DrawScramble may run
            // before the page is ready. Replaying the script on every Navigated event still draws
            // the scramble once loading is done.
            webview.Navigated += Webview_Navigated;
        }

        ~PuzzleStateView()  // destructor
        {
            // Detaches the handler that the constructor attached.
            webview.Navigated -= Webview_Navigated;
        }

        private void Webview_Navigated(object sender, WebNavigatedEventArgs e)
        {
            var webView = sender as WebView;

            if (webView == null)
                return;

            // Runs the most recently built script against the page that has just loaded.
            Device.BeginInvokeOnMainThread(() => { webView.Eval(_scriptToExecute); });
        }

        /// <summary>
        /// Each of the four bindable properties uses DrawScramble as its change callback, so
        /// setting any one of them redraws. The default "333" means a new view draws a 3x3 cube as
        /// soon as Scramble is set.
        /// </summary>
        public static readonly BindableProperty PuzzleProperty = BindableProperty.Create(
            nameof(Puzzle), typeof(string), typeof(PuzzleStateView), "333", BindingMode.TwoWay,
            propertyChanged: DrawScramble);

        public string Puzzle
        {
            get => (string) GetValue(PuzzleProperty);
            set
            {
                // The ordinal comparison skips SetValue and the notification when the value is
                // unchanged.
                if (string.Equals(Puzzle, value, StringComparison.Ordinal)) return;
                SetValue(PuzzleProperty, value);
                OnPropertyChanged(nameof(Puzzle));
            }
        }

        /// <summary>
        /// Passed to the script as text followed by a space, so the default 100 becomes "100 ".
        /// </summary>
        public static readonly BindableProperty PuzzleDimensionsProperty = BindableProperty.Create(
            nameof(PuzzleDimensions), typeof(int), typeof(PuzzleStateView), 100, BindingMode.TwoWay,
            propertyChanged: DrawScramble);

        public int PuzzleDimensions
        {
            get => (int) GetValue(PuzzleDimensionsProperty);
            set
            {
                if (PuzzleDimensions == value) return;
                SetValue(PuzzleDimensionsProperty, value);
                OnPropertyChanged(nameof(PuzzleDimensions));
            }
        }

        public static readonly BindableProperty ScrambleProperty = BindableProperty.Create(
            nameof(Scramble), typeof(string), typeof(PuzzleStateView), null, BindingMode.TwoWay,
            propertyChanged: DrawScramble);

        public string Scramble
        {
            get => (string) GetValue(ScrambleProperty);
            set
            {
                if (string.Equals(Scramble, value, StringComparison.Ordinal)) return;
                SetValue(ScrambleProperty, value);
                OnPropertyChanged(nameof(Scramble));
            }
        }

        public static readonly BindableProperty PuzzleViewProperty = BindableProperty.Create(
            nameof(PuzzleView), typeof(PuzzleViewEnum),
            typeof(PuzzleStateView), PuzzleViewEnum.Flat, BindingMode.TwoWay,
            propertyChanged: DrawScramble);

        public PuzzleViewEnum PuzzleView
        {
            get => (PuzzleViewEnum) GetValue(PuzzleViewProperty);
            set
            {
                if (PuzzleView == value) return;
                SetValue(PuzzleViewProperty, value);
                OnPropertyChanged(nameof(PuzzleView));
            }
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the scramble can sit inside a
        /// double-quoted JavaScript literal: a"b becomes a\"b. If the quotes were escaped first,
        /// the backslashes added for them would be doubled as well. Null input gives null.
        /// </summary>
        private static string EscapeForScript(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        private static void DrawScramble(BindableObject bindable, object oldValue, object newValue)
        {
            var puzzleStateView = bindable as PuzzleStateView;

            if (puzzleStateView == null) return;

            // While Scramble is null or holds the waiting text, nothing is redrawn and the current
            // drawing stays on screen.
            if (puzzleStateView?.Scramble == null ||
                puzzleStateView?.Scramble == "Waiting for other players to finish...")
                return;

            var selectedPuzzle = puzzleStateView.Puzzle;

            if (string.IsNullOrEmpty(selectedPuzzle)) return;

            // The cube codes pass their edge length, and "333oh" and "333bf" reuse the 3x3
            // drawing. Each other puzzle loads its own asset, and its view name gets a "-net"
            // suffix in the Flat view.
            switch (selectedPuzzle)
            {
                case "222":
                    puzzleStateView.InitCubePuzzleValues("2");
                    break;
                case "333":
                case "333oh":
                case "333bf":
                    puzzleStateView.InitCubePuzzleValues("3");
                    break;
                case "444":
                    puzzleStateView.InitCubePuzzleValues("4");
                    break;
                case "555":
                    puzzleStateView.InitCubePuzzleValues("5");
                    break;
                case "666":
                    puzzleStateView.InitCubePuzzleValues("6");
                    break;
                case "777":
                    puzzleStateView.InitCubePuzzleValues("7");
                    break;
                case "minx":
                    puzzleStateView.webview.Source = "file:///android_asset/MegaminxPuzzleState.html";
                    puzzleStateView._currentPuzzleView =
                        puzzleStateView.PuzzleView == PuzzleViewEnum.Flat ? "megaminx-net" : "megaminx";

                    // For example, Scramble R U in the Flat view with dimensions 100 gives
                    // drawScram("R U","megaminx-net","100 ").
                    puzzleStateView._scriptToExecute =
                        $"drawScram(\"{EscapeForScript(puzzleStateView.Scramble)}\",\"{puzzleStateView._currentPuzzleView}\"," +
                        $"\"{puzzleStateView.PuzzleDimensions} \")";
                    break;
                case "pyram":
                    puzzleStateView.webview.Source = "file:///android_asset/PyraminxPuzzleState.html";

                    puzzleStateView._currentPuzzleView =
                        puzzleStateView.PuzzleView == PuzzleViewEnum.Flat ? "pyraminx-net" : "pyraminx";

                    puzzleStateView._scriptToExecute =
                        $"drawScram(\"{EscapeForScript(puzzleStateView.Scramble)}\",\"{puzzleStateView._currentPuzzleView}\"," +
                        $"\"{puzzleStateView.PuzzleDimensions} \")";

                    break;
                case "skewb":
                    puzzleStateView.webview.Source = "file:///android_asset/SkewbPuzzleState.html";

                    puzzleStateView._currentPuzzleView =
                        puzzleStateView.PuzzleView == PuzzleViewEnum.Flat ? "skewb-net" : "skewb";

                    puzzleStateView._scriptToExecute =
                        $"drawScram(\"{EscapeForScript(puzzleStateView.Scramble)}\",\"{puzzleStateView._currentPuzzleView}\"," +
                        $"\"{puzzleStateView.PuzzleDimensions} \")";

                    break;
                case "sq1":
                    puzzleStateView.webview.Source = "file:///android_asset/SquareOnePuzzleState.html";

                    puzzleStateView._currentPuzzleView =
                        puzzleStateView.PuzzleView == PuzzleViewEnum.Flat ? "square1-net" : "square1";

                    puzzleStateView._scriptToExecute =
                        $"drawScram(\"{EscapeForScript(puzzleStateView.Scramble)}\",\"{puzzleStateView._currentPuzzleView}\"," +
                        $"\"{puzzleStateView.PuzzleDimensions} \")";

                    break;
                default:
                    // No drawing for this puzzle: the previous puzzle's script is not run again.
                    return;
            }

            if (string.IsNullOrEmpty(puzzleStateView.Scramble) ||
                string.IsNullOrEmpty(puzzleStateView._currentPuzzleView) ||
                string.IsNullOrEmpty(puzzleStateView._scriptToExecute) ||
                puzzleStateView.PuzzleDimensions <= 0)
            {
                if (!selectedPuzzle.Equals("minx") && !selectedPuzzle.Equals("skewb") &&
                    !selectedPuzzle.Equals("pyram")
                    && !selectedPuzzle.Equals("sq1") && string.IsNullOrEmpty(puzzleStateView._puzzleSize)) return;
            }

            // The script is evaluated 200 ms after being queued on the main thread. The Navigated
            // handler evaluates it again once the new page has loaded, so the drawing does not
            // depend on the delay alone.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(200);
                puzzleStateView.webview.Eval(puzzleStateView._scriptToExecute);
            });
        }

        /// <summary>
        /// Sets all three fields for cube puzzles, and only these scripts carry a size argument.
        /// For example, "444" in the 3D view with Scramble R U and dimensions 100 gives
        /// drawScram("R U","cube","4", "100 ").
        /// </summary>
        private void InitCubePuzzleValues(string puzzleSize)
        {
            webview.Source = "file:///android_asset/CubePuzzleState.html";
            _puzzleSize = puzzleSize;
            _currentPuzzleView = PuzzleView == PuzzleViewEnum.Flat ? "cube-net" : "cube";
            _scriptToExecute = $"drawScram(\"{EscapeForScript(Scramble)}\",\"{_currentPuzzleView}\",\"{_puzzleSize}\", " +
                               $"\"{PuzzleDimensions} \")";
        }
    }
}
