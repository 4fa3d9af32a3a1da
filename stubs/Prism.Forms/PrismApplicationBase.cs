// Stand-in for Prism.Forms' application base: builds the container, lets the app register its types, then starts it.
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        public new static PrismApplicationBase Current => (PrismApplicationBase)Application.Current;

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer = null)
        {
            var container = CreateContainerExtension();
            Container = container;
            platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = new PageNavigationService();
            OnInitialized();
        }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }

    /// <summary>Told when its tab becomes the selected one or stops being it.</summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }
        event System.EventHandler IsActiveChanged;
    }
}
