// Stands in for Plugin.CloudFirestore.Attributes: the app imports the namespace but uses none of its attributes.
namespace Plugin.CloudFirestore.Attributes
{
    public static class Placeholder { }
}
