// Stand-in for Prism's navigation: pages by registered name, NavigationPage pushes, modal pages, popups, tabs and
// the view models' navigation hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        object this[string key] { get; }
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>Reads a query such as "createTab=NavPage|PlayOptionsPage&amp;createTab=NavPage|ProfilePage".</summary>
        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                Add(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty);
            }
        }

        public object this[string key] => entries.FirstOrDefault(entry => entry.Key == key).Value;

        public void Add(string key, object value) => entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => entries.Any(entry => entry.Key == key);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    /// <summary>
    /// Navigates from one page (the page whose view model holds it; none for the application's own service).
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        /// <summary>Registered page types by navigation name.</summary>
        public static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        /// <summary>Raised on the main thread after each navigation, with the page now shown.</summary>
        public static event Action<Page> Navigated;

        public Page Page { get; set; }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) =>
            OnMainThread(() => GoBackFrom(Page, parameters ?? new NavigationParameters()));

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) =>
            OnMainThread(() => Navigate(name, parameters ?? new NavigationParameters()));

        private static async Task<INavigationResult> OnMainThread(Func<Task> navigation)
        {
            try
            {
                if (Device.IsInvokeRequired)
                    await Device.InvokeOnMainThreadAsync(navigation);
                else
                    await navigation();
                return new NavigationResult { Success = true };
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine($"Navigation failed: {exception}");
                return new NavigationResult { Exception = exception };
            }
        }

        private static Application App => Application.Current;

        private static Page VisiblePage => (Page)PopupNavigation.PopupStack.LastOrDefault() ?? PageUtilities.GetCurrentPage(App.MainPage);

        /// <summary>
        /// No page is asked before leaving, whereas Prism lets a view model implementing
        /// IConfirmNavigation or IConfirmNavigationAsync cancel the navigation.
        /// </summary>
        private async Task Navigate(string uri, INavigationParameters parameters)
        {
            var segments = uri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var leaving = App.MainPage == null ? null : VisiblePage;
            var created = new List<Page>();
            var first = CreatePage(segments[0], parameters, created);

            if (uri.StartsWith("/") || App.MainPage == null)
            {
                await ClosePopups();
                await FillNavigationPage(first, segments.Skip(1), parameters, created);
                NavigatedFrom(leaving);
                App.MainPage = first;
            }
            else if (first is PopupPage popup)
            {
                popup.BackgroundClicked += OnPopupBackgroundClicked;
                await PopupNavigation.PushAsync(popup);
                NavigatedFrom(leaving);
            }
            else
            {
                if (Page is PopupPage || PopupNavigation.PopupStack.Count > 0)
                    await ClosePopups();
                NavigatedFrom(leaving);
                var from = Page is PopupPage || Page == null ? PageUtilities.GetCurrentPage(App.MainPage) : Page;
                var navigationPage = first is NavigationPage ? null : FindNavigationPage(from);
                if (navigationPage != null)
                {
                    await navigationPage.PushAsync(first);
                    await FillNavigationPage(navigationPage, segments.Skip(1), parameters, created);
                }
                else
                {
                    await FillNavigationPage(first, segments.Skip(1), parameters, created);
                    await App.MainPage.Navigation.PushModalAsync(first);
                }
            }
            foreach (var page in created)
                NavigatedTo(page, ParametersFor(page, parameters), isNew: true);
            ((IPageController)VisiblePage).SendAppearing();
            Navigated?.Invoke(VisiblePage);
        }

        private async Task FillNavigationPage(Page page, IEnumerable<string> segments, INavigationParameters parameters, List<Page> created)
        {
            if (!(page is NavigationPage navigationPage))
                return;
            foreach (var segment in segments)
                await navigationPage.PushAsync(CreatePage(segment, parameters, created));
        }

        private static readonly Dictionary<Page, INavigationParameters> segmentParameters = new Dictionary<Page, INavigationParameters>();

        private static INavigationParameters ParametersFor(Page page, INavigationParameters parameters)
        {
            if (!segmentParameters.TryGetValue(page, out var query))
                return parameters;
            segmentParameters.Remove(page);
            var merged = new NavigationParameters();
            foreach (var entry in parameters.Concat(query))
                merged.Add(entry.Key, entry.Value);
            return merged;
        }

        /// <summary>Creates the page of one URI segment ("Name" or "Name?query"), with the tabs its query asks for.</summary>
        private Page CreatePage(string segment, INavigationParameters parameters, List<Page> created)
        {
            var parts = segment.Split(new[] { '?' }, 2);
            if (!Pages.TryGetValue(parts[0], out var type))
                throw new ArgumentException($"No page is registered for navigation as {parts[0]}");
            // The page is made by Activator, so it needs a parameterless constructor, whereas
            // Prism resolves pages from its container and injects their constructor arguments.
            var page = (Page)Activator.CreateInstance(type);
            created.Add(page);
            if (parts.Length > 1)
            {
                var query = new NavigationParameters(parts[1]);
                segmentParameters[page] = query;
                if (page is TabbedPage tabbedPage)
                {
                    foreach (var tab in query.Where(entry => entry.Key == "createTab"))
                    {
                        var names = tab.Value.ToString().Split('|');
                        var child = CreatePage(names[0], parameters, created);
                        FillNavigationPage(child, names.Skip(1), parameters, created).Wait();
                        tabbedPage.Children.Add(child);
                    }
                    tabbedPage.CurrentPageChanged += (sender, e) => UpdateActiveTab(tabbedPage);
                    UpdateActiveTab(tabbedPage);
                }
            }
            return page;
        }

        private static void UpdateActiveTab(TabbedPage tabbedPage)
        {
            foreach (var child in tabbedPage.Children)
            {
                var page = child is NavigationPage navigationPage ? navigationPage.RootPage : child;
                if (page?.BindingContext is IActiveAware activeAware)
                    activeAware.IsActive = child == tabbedPage.CurrentPage;
            }
        }

        private static NavigationPage FindNavigationPage(Element element)
        {
            while (element != null && !(element is NavigationPage))
                element = element.Parent;
            return (NavigationPage)element;
        }

        private static async void OnPopupBackgroundClicked(object sender, EventArgs e)
        {
            var popup = (PopupPage)sender;
            if (popup.CloseWhenBackgroundIsClicked)
                await new PageNavigationService { Page = popup }.GoBackAsync();
        }

        /// <summary>
        /// A page removed here is only sent OnNavigatedFrom, whereas Prism also calls Destroy on a
        /// removed page and its view model when they implement IDestructible.
        /// </summary>
        private static async Task GoBackFrom(Page page, INavigationParameters parameters)
        {
            if (page is PopupPage popup && PopupNavigation.PopupStack.Contains(popup))
            {
                popup.BackgroundClicked -= OnPopupBackgroundClicked;
                await PopupNavigation.RemovePageAsync(popup);
            }
            else
            {
                var navigationPage = FindNavigationPage(page);
                var modal = App.MainPage.Navigation.ModalStack.LastOrDefault();
                if (navigationPage != null && navigationPage.StackDepth > 1)
                    await navigationPage.PopAsync();
                else if (modal != null && (modal == page || modal == navigationPage))
                    await App.MainPage.Navigation.PopModalAsync();
                else
                    throw new InvalidOperationException($"There is no page to go back to from {page?.GetType().Name}");
            }
            NavigatedFrom(page);
            NavigatedTo(VisiblePage, parameters);
            Navigated?.Invoke(VisiblePage);
        }

        private static async Task ClosePopups()
        {
            foreach (var popup in PopupNavigation.PopupStack.Reverse())
            {
                popup.BackgroundClicked -= OnPopupBackgroundClicked;
                await PopupNavigation.RemovePageAsync(popup);
                NavigatedFrom(popup);
            }
        }

        private static void NavigatedFrom(Page page)
        {
            if (page?.BindingContext is INavigationAware aware)
                aware.OnNavigatedFrom(new NavigationParameters());
        }

        /// <summary>A new page gets Initialize and then OnNavigatedTo; a page shown again gets OnNavigatedTo.</summary>
        private static void NavigatedTo(Page page, INavigationParameters parameters, bool isNew = false)
        {
            // A NavigationPage shares the view model of the page holding it, which has its own call.
            if (page is NavigationPage)
                return;
            // The parameters carry no navigation mode, unlike Prism, which adds one so that
            // GetNavigationMode can tell a new page from one reached by going back.
            if (isNew && page.BindingContext is IInitialize initialize)
                initialize.Initialize(parameters);
            if (page.BindingContext is INavigationAware aware)
                aware.OnNavigatedTo(parameters);
        }
    }
}
