using System.Xml;
using UXDivers.Types;
using UXDivers.Utils;
using UXDivers.Xaml.Platform;

namespace UXDivers.Xaml
{
	/// <summary>
	/// Reads XAML text into documents bound to this manager's type system and logger.
	/// </summary>
	internal abstract class XamlManagerBase : IXamlManager
	{
		public abstract ITypeSystem TypeSystem { get; }

		public abstract ILogger Logger { get; }

		/// <summary>
		/// Whitespace is kept so that the text written back differs from the input only where a
		/// transformation changed it.
		/// </summary>
		public XamlDocument Read (string xaml)
		{
			var doc = new XmlDocument ();
			doc.PreserveWhitespace = true;
			doc.LoadXml (xaml);
			return new XamlDocumentImpl ("(memory)", doc, Logger, TypeSystem);
		}
	}
}
