// Stand-in for the FFImageLoading package (FFImageLoading.Helpers.IMiniLogger), which NuGet does not serve here.
using System;

namespace FFImageLoading.Helpers
{
	public interface IMiniLogger
	{
		void Debug(string message);

		void Error(string errorMessage);

		void Error(string errorMessage, Exception ex);
	}
}
