/*
 * Represents an xmlns declaration, either on its own or tied to the XAML property that declares
 * it.
 */
using UXDivers.Utils;

namespace UXDivers.Xaml.Platform
{
	internal class XmlNamespaceImpl : XmlNamespace
	{
		private readonly XamlPropertyImpl _property;

		public XmlNamespaceImpl (string alias, string @namespace, string assembly)
			: base (alias, @namespace, assembly)
		{
		}

		public XmlNamespaceImpl (string alias, string uri)
			: base (alias, uri)
		{
		}

		public XmlNamespaceImpl (string alias, string uri, XamlPropertyImpl property)
			: base (alias, uri)
		{
			_property = property;
			// Uri is taken from the property's value, which replaces the uri argument passed to
			// base.
			Uri = property.Value;
		}

	}
}
