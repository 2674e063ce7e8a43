/*
 * Backs XAML object elements with System.Xml nodes. Children is rebuilt on each read by walking
 * the child elements and descending through dotted property elements, so only object elements come
 * back. Rename swaps the element for a newly created one, moves its attributes and children over,
 * renames the property elements named after the old type along with it, and points this wrapper at
 * the new node; other wrappers made earlier for the same element keep the old node, which is then
 * detached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace UXDivers.Xaml.Platform
{
	/// <summary>
	/// An object element over an XmlElement. Elements whose local name holds a dot are property
	/// elements (&lt;Grid.Children&gt;); they are looked through, never returned as objects.
	/// </summary>
	internal class XamlObjectImpl : XamlObject
	{
		private const string XmlnsNamespaceUri = "http://www.w3.org/2000/xmlns/";
		private XmlElement _element;
		private readonly XamlDocumentImpl _document;

		public XamlObjectImpl (XmlNode node, XamlDocumentImpl document)
		{
			_element = (XmlElement)node;
			_document = document;
		}

		public override string Prefix {
			// XmlElement.Prefix is empty for the default namespace; it is turned into null, the
			// form XamlObject.Prefix promises and GetLocalNamespace is called with.
			get { return string.IsNullOrEmpty (_element.Prefix) ? null : _element.Prefix; }
		}

		public override string Name {
			get { return _element.LocalName; }
		}

		public IEnumerable<XamlPropertyImpl> GetXmlNamespaceProperties ()
		{
			// ToList takes a snapshot, so xmlns attributes added later do not change a list
			// already handed out.
			return _element.Attributes.Cast<XmlAttribute> ().Where (IsXmlns).Select (a => new XamlPropertyImpl (a)).ToList ();
		}

		public override IEnumerable<XamlObject> Children {
			get {
				var children = new List<XamlObject> ();
				CollectChildren (_element, children);
				return children;
			}
		}

		private void CollectChildren (XmlElement parent, List<XamlObject> children)
		{
			foreach (var element in parent.ChildNodes.OfType<XmlElement> ()) {
				// A dotted name marks a property element; its own children are collected in its
				// place, so <Grid><Grid.Children><Label/></Grid.Children></Grid> gives Label as a
				// child of Grid.
				if (element.LocalName.Contains ('.')) {
					CollectChildren (element, children);
				} else {
					children.Add (new XamlObjectImpl (element, _document));
				}
			}
		}

		public override XamlProperty CreateProperty (string name, string value)
		{
			// A name starting with "xmlns:" is created in the xmlns namespace URI, so the DOM
			// treats it as a namespace declaration; any other name gets no namespace.
			var attribute = name.StartsWith ("xmlns:", System.StringComparison.Ordinal)
				? _element.OwnerDocument.CreateAttribute (name, XmlnsNamespaceUri)
				: _element.OwnerDocument.CreateAttribute (name);
			attribute.Value = value;
			_element.Attributes.Append (attribute);
			return new XamlPropertyImpl (attribute);
		}

		/// <summary>
		/// XML elements cannot be renamed, so a new element takes this one's place with its
		/// attributes and children.
		/// </summary>
		public override void Rename (string prefix, string name)
		{
			// The prefix is resolved before anything changes; when it is not declared, ns is null
			// and Replace keeps the element's old namespace URI.
			var ns = _document.ResolveNamespace (prefix);
			var oldName = _element.LocalName;
			var oldUri = _element.NamespaceURI;
			var renamed = Replace (_element, prefix, name, ns?.Uri);
			// Example: renaming Foo to Bar also turns a child Foo.Content in the same namespace
			// into Bar.Content, while property elements of other types or namespaces stay as they
			// are. ToList is needed because Replace changes the child list.
			foreach (var propertyElement in renamed.ChildNodes.OfType<XmlElement> ().ToList ()) {
				if (propertyElement.NamespaceURI == oldUri && propertyElement.LocalName.StartsWith (oldName + ".", System.StringComparison.Ordinal)) {
					Replace (propertyElement, prefix, name + propertyElement.LocalName.Substring (oldName.Length), ns?.Uri);
				}
			}
			_element = renamed;
		}

		private static XmlElement Replace (XmlElement element, string prefix, string localName, string uri)
		{
			var replacement = element.OwnerDocument.CreateElement (prefix, localName, uri ?? element.NamespaceURI);
			foreach (var attribute in element.Attributes.Cast<XmlAttribute> ().ToList ()) {
				// Attributes.Remove returns the removed attribute, so each one is moved rather
				// than copied; the list is taken first because the collection shrinks during the
				// loop.
				replacement.Attributes.Append (element.Attributes.Remove (attribute));
			}
			// Appending the first child moves it out of the old element, so the loop ends once
			// that element is empty, and the children keep their order.
			while (element.HasChildNodes) {
				replacement.AppendChild (element.FirstChild);
			}
			// Replacing in place keeps the element's position among its siblings.
			element.ParentNode.ReplaceChild (replacement, element);
			return replacement;
		}

		private static bool IsXmlns (XmlAttribute attribute)
		{
			return attribute.Name == "xmlns" || attribute.Prefix == "xmlns";
		}
	}
}
