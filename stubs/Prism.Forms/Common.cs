// Stand-in for Prism's PageUtilities and the namespaces the app imports without using them.
using System.Linq;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        /// <summary>The page the user sees under any popups: the top modal page, then down through navigation and tabs.</summary>
        public static Page GetCurrentPage(Page mainPage)
        {
            var page = mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            while (true)
            {
                switch (page)
                {
                    case NavigationPage navigationPage when navigationPage.CurrentPage != null:
                        page = navigationPage.CurrentPage;
                        break;
                    case TabbedPage tabbedPage when tabbedPage.CurrentPage != null:
                        page = tabbedPage.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }
    }
}

namespace Prism.Events
{
    public interface IEventAggregator
    {
    }
}

namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
    }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
    }
}

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
    }
}
