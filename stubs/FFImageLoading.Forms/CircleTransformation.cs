// Stand-in for the FFImageLoading.Transformations package (CircleTransformation), which NuGet does not serve here.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
	/// <summary>Crops the image to a circle; here only its cache key, as no pixels are drawn.</summary>
	public class CircleTransformation : ITransformation
	{
		public string Key
		{
			get { return "CircleTransformation"; }
		}
	}
}
