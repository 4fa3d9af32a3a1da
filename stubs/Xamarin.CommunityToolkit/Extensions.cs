// Stand-in for Xamarin.CommunityToolkit.Extensions: the app imports the namespace but uses nothing from it.
namespace Xamarin.CommunityToolkit.Extensions
{
    public static class ExtensionsPlaceholder { }
}
