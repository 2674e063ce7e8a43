using System.Xml;

namespace UXDivers.Xaml.Platform
{
	/// <summary>
	/// An attribute of the underlying XML element.
	/// </summary>
	internal class XamlPropertyImpl : XamlProperty
	{
		private readonly XmlAttribute _attribute;

		public XamlPropertyImpl (XmlAttribute attribute)
		{
			_attribute = attribute;
		}

		public override string FullName {
			get { return _attribute.Name; }
		}

		public override string Value {
			get { return _attribute.Value; }
		}
	}
}
