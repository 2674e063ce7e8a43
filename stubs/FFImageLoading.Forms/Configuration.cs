// Stand-in for the FFImageLoading package (FFImageLoading.Config.Configuration), which NuGet does not serve here.
using System.Net.Http;
using FFImageLoading.Helpers;

namespace FFImageLoading.Config
{
	public class Configuration
	{
		public HttpClient HttpClient { get; set; }

		public IMiniLogger Logger { get; set; }

		public bool LoadWithTransparencyChannel { get; set; }
	}
}
