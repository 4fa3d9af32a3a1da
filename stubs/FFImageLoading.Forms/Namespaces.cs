// Stands in for FFImageLoading's namespaces that the app imports: the transformation contract, and placeholders for Config and Helpers.
namespace FFImageLoading.Work
{
    /// <summary>A change applied to a loaded picture (there is no picture here, so nothing is applied).</summary>
    public interface ITransformation { }
}

namespace FFImageLoading.Config
{
    /// <summary>Placeholder: the app only imports this namespace.</summary>
    public class Configuration { }
}

namespace FFImageLoading.Helpers
{
    /// <summary>Placeholder: the app only imports this namespace.</summary>
    public interface IMiniLogger { }
}
