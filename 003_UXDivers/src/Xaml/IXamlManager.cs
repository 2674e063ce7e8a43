/*
 * Parses XAML text into a XamlDocument, which transformations then change in place.
 */
namespace UXDivers.Xaml
{
	internal interface IXamlManager
	{
		XamlDocument Read (string xaml);
	}
}
