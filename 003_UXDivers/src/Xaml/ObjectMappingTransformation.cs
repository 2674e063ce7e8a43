using System.Collections.Generic;
using System.Linq;
using UXDivers.Gorilla.Utils;

namespace UXDivers.Xaml
{
	/// <summary>
	/// Replaces the types of object elements: each key is a full CLR type name as the XAML names
	/// it ("Namespace.Type"), each value the type that takes its place, as "Namespace.Type" or
	/// "Namespace.Type, Assembly". Types of the Forms default namespace are named
	/// "Xamarin.Forms.Type". The target's xmlns is declared when the document lacks it.
	/// </summary>
	internal class ObjectMappingTransformation : ITransformation
	{
		private const string FormsXmlNamespaceUri = "http://xamarin.com/schemas/2014/forms";
		private const string FormsClrNamespace = "Xamarin.Forms";
		private readonly Dictionary<string, string> _mappings;

		public ObjectMappingTransformation (Dictionary<string, string> mappings)
		{
			_mappings = mappings;
		}

		public string Name {
			get { return "Object Mapping"; }
		}

		public void Transform (XamlDocument document, TransformationState state)
		{
			if (document.RootObject == null) {
				return;
			}

			foreach (var obj in XamlHelpers.GetAllObjects (document.RootObject).ToList ()) {
				var ns = document.GetLocalNamespace (obj.Prefix);
				if (ns == null) {
					continue;
				}

				string clrNamespace = ns.IsClrNamespaceBased ? ns.Namespace : ns.Uri == FormsXmlNamespaceUri ? FormsClrNamespace : null;
				string target;
				if (clrNamespace == null || !_mappings.TryGetValue (clrNamespace + "." + obj.Name, out target)) {
					continue;
				}

				var parts = target.Split (',');
				var fullName = parts [0].Trim ();
				var assembly = parts.Length > 1 ? parts [1].Trim () : null;
				var dot = fullName.LastIndexOf ('.');
				var targetNamespace = fullName.Substring (0, dot);
				var targetName = fullName.Substring (dot + 1);

				state.Logger.VerboseFormat ("[Transform] Mapping '{0}.{1}' to '{2}'", clrNamespace, obj.Name, target);
				obj.Rename (GetPrefix (document, targetNamespace, assembly), targetName);
			}
		}

		/// <summary>
		/// Finds a declared prefix for the namespace (the Forms default namespace counts for
		/// Xamarin.Forms), else declares a new one.
		/// </summary>
		private static string GetPrefix (XamlDocument document, string clrNamespace, string assembly)
		{
			foreach (var ns in document.GetNamespaceDeclarations ()) {
				if (ns.IsClrNamespaceBased && ns.Namespace == clrNamespace && (assembly == null || ns.AssemblyName == assembly)) {
					return ns.LocalAlias;
				}
				if (clrNamespace == FormsClrNamespace && ns.Uri == FormsXmlNamespaceUri) {
					return ns.LocalAlias;
				}
			}

			var index = 0;
			string prefix;
			do {
				prefix = "map" + index++;
			} while (XamlHelpers.HasNamespaceWithPrefix (document, prefix));
			document.AddNamespace (new XmlNamespace (prefix, clrNamespace, assembly));
			return prefix;
		}
	}
}
