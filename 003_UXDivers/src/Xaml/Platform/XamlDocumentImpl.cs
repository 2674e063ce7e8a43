using System.Collections.Generic;
using System.IO;
using System.Xml;
using UXDivers.Gorilla.Utils;
using UXDivers.Types;
using UXDivers.Utils;
using System.Text;
using System;

namespace UXDivers.Xaml.Platform
{
	
	/// <summary>
	/// Wraps a parsed XmlDocument as a XAML document. It tracks the root element and the root's
	/// xmlns declarations. Namespace lookups by prefix scan the root's attributes on each call. The
	/// declaration list and AddNamespace share a dictionary that is built lazily on first use. Save
	/// writes the XML indented, with each attribute on its own line and the file's own newline
	/// sequence; GetXml gives compact text instead.
	/// </summary>
	internal class XamlDocumentImpl : XamlDocument
	{
		private readonly ILogger _logger;
		private readonly ITypeSystem _ts;
		private readonly XmlDocument _document;
		private Dictionary<string, XmlNamespaceImpl> _namespaces;
		private readonly XamlObjectImpl _rootObjectImpl;
		
		/// <summary>
		/// The filePath is also passed on as the document id used in warnings, and newLine is kept
		/// for Save.
		/// </summary>
		public XamlDocumentImpl (string filePath, string newLine, XmlDocument doc, ILogger logger, ITypeSystem ts)
			: this(filePath, doc, logger, ts)
		{
			FilePath = filePath;
			FileNewLine = newLine;
		}
		
		public XamlDocumentImpl (string xamlId, XmlDocument doc, ILogger logger, ITypeSystem ts)
		{
			_document = doc;
			_logger = logger;
			_ts = ts;
			
			// The first element child becomes the root. A second one stops the scan with a
			// warning, so any later elements are ignored.
			foreach (XmlNode node in _document.ChildNodes) {
				if (node.NodeType == XmlNodeType.Element) {
					if (_rootObjectImpl == null) {
						_rootObjectImpl = new XamlObjectImpl (node, this);
						RootObject = _rootObjectImpl;
					} else {
						_logger.WarnFormat ("XAML document '{0}' has more than one root tags, considering the first.", xamlId);
						break;
					}
				}
			}
		}

		
		
		
		/// <summary>
		/// Builds the dictionary only once. "xmlns" is keyed as "xmlns" with a null alias,
		/// "xmlns:x" is keyed as "x", and a name with more colons is logged and skipped.
		/// Dictionary.Add throws if the same key appears twice.
		/// </summary>
		private void InitializeNamespaces ()
		{
			if (_namespaces != null) {
				return;
			}
			_namespaces = new Dictionary<string, XmlNamespaceImpl> ();
			foreach (XamlPropertyImpl xmlns in _rootObjectImpl.GetXmlNamespaceProperties()) {
				var parts = xmlns.FullName.Split (':');
				if (parts.Length == 1) {
					_namespaces.Add (parts [0], new XmlNamespaceImpl (null, xmlns.Value, xmlns));
				} else if (parts.Length == 2) {
					_namespaces.Add (parts [1], new XmlNamespaceImpl (parts[1], xmlns.Value, xmlns));
				} else {
					_logger.WarnFormat ("Invalid xmlns delcaration {0}.", xmlns.FullName);
				}
			}
		}
		
		
		public ILogger Logger {
			get { return _logger; }
		}

		public ITypeSystem TypeSystem {
			get { return _ts; }
		}

		public string FileNewLine {
			get;
		}

		public override XmlNamespace GetDefaultNamespace ()
		{
			return GetLocalNamespaceInternal(null);
		}

		public override XmlNamespace GetLocalNamespace (string localName)
		{
			return GetLocalNamespaceInternal (localName);
		}
		
		/// <summary>
		/// Same as GetLocalNamespace, except that it logs a warning when the prefix isn't declared.
		/// It still returns null in that case.
		/// </summary>
		public XmlNamespace ResolveNamespace(string prefix)
		{
			var ns = GetLocalNamespace (prefix);
			if (ns == null) {
				Logger.WarnFormat("Can't find namespace {0}.", prefix);
			}
			return ns;
		}

		public override IEnumerable<XmlNamespace> GetNamespaceDeclarations ()
		{
			InitializeNamespaces ();
			foreach (var ns in _namespaces.Values) {
				yield return ns;
			}
		}

		/// <summary>
		/// Returns false when the prefix is already declared or when there is no root. Otherwise it
		/// writes an "xmlns:alias" attribute on the root and caches the namespace under that
		/// attribute name.
		/// </summary>
		public override bool AddNamespace (XmlNamespace newNs)
		{
			InitializeNamespaces ();
			var root = RootObject;
			var existsPrefix = XamlHelpers.HasNamespaceWithPrefix (this, newNs.LocalAlias);
			if (existsPrefix || root == null) {
				return false;
			}
			var name = string.Format ("xmlns:{0}", newNs.LocalAlias);
			var property = (XamlPropertyImpl) root.CreateProperty (name, newNs.Uri);
			var ns = new XmlNamespaceImpl (newNs.LocalAlias, newNs.Uri, property);
			
			_namespaces.Add (name, ns);
			return true;
		}

		private XmlNamespace GetLocalNamespaceInternal(string localName)
		{
			// A null or empty name means the default namespace, which is the plain "xmlns"
			// attribute; "x" looks up "xmlns:x".
			var name = string.IsNullOrEmpty (localName) ? "xmlns" : string.Format ("xmlns:{0}", localName);
			XamlProperty xmlns = null;
			foreach (var prop in _rootObjectImpl.GetXmlNamespaceProperties()) {
				if (prop.FullName == name) {
					xmlns = prop;
					break;
				}
			}
			
			if (xmlns == null) {
				return null;
			}
			// The namespace returned is a new object with no link to the attribute it came from.
			return new XmlNamespaceImpl (localName, xmlns.Value);
		}

		public override void Save (StreamWriter writer)
		{
			var settings = new XmlWriterSettings ();
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.NewLineOnAttributes = true;
			// NewLineHandling.None leaves line breaks inside values as they are. NewLineChars
			// keeps the newline the file was read with, or the platform default when none was
			// recorded.
			settings.NewLineHandling = NewLineHandling.None;
			settings.NewLineChars = (FileNewLine == null ? Environment.NewLine : FileNewLine);
			using (var wt = XmlWriter.Create (writer, settings)) {
				_document.Save (wt);
			}
		}

		/// <summary>
		/// Gives compact XML with no indentation, which is what Process in the transform manager
		/// returns.
		/// </summary>
		public override string GetXml ()
		{
			StringBuilder sb = new StringBuilder ();
			var settings = new XmlWriterSettings ();
			settings.Indent = false;
			settings.NewLineHandling = NewLineHandling.None;
			using (var wt = XmlWriter.Create (sb, settings)) {
				_document.Save (wt);
			}
			return sb.ToString ();
		}
	}
}
