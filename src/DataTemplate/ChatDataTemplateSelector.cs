/*
 * Picks one of two chat message templates by comparing each item's sender ID with the current
 * player's ID.
 */
using Elmezo.Entity;
using Elmezo.Model;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace Elmezo.DataTemplate
{
    public class ChatDataTemplateSelector : DataTemplateSelector
    {
        public Xamarin.Forms.DataTemplate UserMessageDataTemplate { get; set; }
        public Xamarin.Forms.DataTemplate OthersMessageDataTemplate { get; set; }
        ICurrentAppUser currentAppUser;

        public ChatDataTemplateSelector() : base()
        {
            // The user service is resolved from the Prism container when the selector is
            // constructed, so the container must be ready before XAML creates it.
            currentAppUser = PrismApplicationBase
                .Current.Container.Resolve<ICurrentAppUser>();
        }

        protected override Xamarin.Forms.DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items must be ChatModel or the cast throws; a null Chat turns the left side into
            // null, which selects OthersMessageDataTemplate unless CurrentPlayer.Id is also null.
            return ((ChatModel)item).Chat?.SenderId == currentAppUser.CurrentPlayer.Id
                ? UserMessageDataTemplate
                : OthersMessageDataTemplate;
        }
    }
}
