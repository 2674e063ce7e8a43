/*
 * Turns an XAML element name and its xmlns into type information. A clr-namespace xmlns is
 * resolved by its namespace, either across all assemblies or in the assembly it names. The Forms
 * URI and the XAML 2009 URI each map to a fixed CLR namespace and assembly. It also exposes the
 * two standard namespaces: "x" for XAML and the default one for Forms.
 */
using UXDivers.Gorilla.SDK;
using UXDivers.Utils;
using UXDivers.Types;
using UXDivers.Gorilla.Utils;
using System;
using UXDivers.Xaml.Platform;

namespace UXDivers.Xaml
{
	internal static class XamlHelpersInternal
	{
		private const string FormsXmlNamespaceUri = "http://xamarin.com/schemas/2014/forms";
		private const string FormsAssemblyName = "Xamarin.Forms.Core";
		private const string FormsClrNamespace = "Xamarin.Forms";

		private const string FormsXamlXmlNamespaceUri = "http://schemas.microsoft.com/winfx/2009/xaml";
		private const string FormsXamlAssemblyName = "Xamarin.Forms.Xaml";
		private const string FormsXamlClrNamespace = "Xamarin.Forms.Xaml";

		public static TypeInformation ResolveType (string name, XmlNamespace ns, ITypeSystem ts, ILogger logger)
		{
			logger.VerboseFormat ("Attempting to resolve type '{0}' from '{1}'", name, ns.Uri);
			TypeInformation type = null;
			// A clr-namespace xmlns with no assembly is searched in every known assembly. One that
			// names an assembly is looked up only there.
			if (ns.IsClrNamespaceBased) {
				if (ns.AssemblyName == null) {
					type = ts.ResolveType (name, ns.Namespace);
				} else {
					type = ts.ResolveType (name, ns.Namespace, ns.AssemblyName);				
				}
			} else if (ns.Uri == FormsXmlNamespaceUri) {
				type = ts.ResolveType (name, FormsClrNamespace, FormsAssemblyName);
			} else if (ns.Uri == FormsXamlXmlNamespaceUri) {
				type = ts.ResolveType (name, FormsXamlClrNamespace, FormsXamlAssemblyName);
			}

			// Type is null only when the URI matches none of the cases above, because the type
			// system itself returns an unavailable result rather than null.
			if (type == null) {
				logger.WarnFormat ("Failed to resolve type {0} within xmlns {1}", name, ns.Uri);
			}
				
			return type;
		}
		
		public static readonly XmlNamespace FormsXamlNamespace = new XmlNamespaceImpl("x", FormsXamlXmlNamespaceUri);
		/// <summary>
		/// A null alias makes this the default namespace, with no prefix.
		/// </summary>
		public static readonly XmlNamespace FormsNamespace = new XmlNamespaceImpl(null, FormsXmlNamespaceUri);
	}
}
