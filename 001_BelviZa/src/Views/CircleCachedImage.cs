using FFImageLoading.Forms;
using FFImageLoading.Transformations;

namespace BelviZa
{
    /// <summary>
    /// A cached image cropped to a circle, used for profile pictures.
    /// </summary>
    public class CircleCachedImage : CachedImage
    {
        public CircleCachedImage()
        {
            Transformations.Add(new CircleTransformation());
        }
    }
}
