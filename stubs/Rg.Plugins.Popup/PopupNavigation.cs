// Stand-in for Rg.Plugins.Popup's popup stack: popups are kept in order over the application's page.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    // The app imports this namespace and uses nothing from it.
    public static class Popup
    {
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // The app imports this namespace and uses nothing from it.
    public static class PopupNavigationExtensions
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static readonly List<PopupPage> stack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack => stack.ToArray();

        public static Task PushAsync(PopupPage page)
        {
            stack.Add(page);
            if (Application.Current != null)
                page.Parent = Application.Current;
            ((IPageController)page).SendAppearing();
            return Task.CompletedTask;
        }

        public static Task PopAsync() => stack.Count == 0 ? Task.CompletedTask : RemovePageAsync(stack[stack.Count - 1]);

        public static Task RemovePageAsync(PopupPage page)
        {
            if (stack.Remove(page))
            {
                ((IPageController)page).SendDisappearing();
                page.Parent = null;
            }
            return Task.CompletedTask;
        }
    }
}
