using System.Collections.Generic;
using System.IO;

namespace UXDivers.Xaml
{
	internal abstract class XamlDocument
	{
		public string FilePath { get; protected set; }

		public XamlObject RootObject { get; protected set; }

		public abstract XmlNamespace GetDefaultNamespace ();

		public abstract XmlNamespace GetLocalNamespace (string localName);

		public abstract IEnumerable<XmlNamespace> GetNamespaceDeclarations ();

		/// <summary>
		/// Declares the namespace on the root object; false when its prefix is already taken.
		/// </summary>
		public abstract bool AddNamespace (XmlNamespace newNs);

		public abstract void Save (StreamWriter writer);

		public abstract string GetXml ();
	}
}
