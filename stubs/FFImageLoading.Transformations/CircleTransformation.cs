// Stands in for FFImageLoading.Transformations' CircleTransformation: marks an image to be cropped to a circle.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation { }
}
