/*
 * Two queries over XAML: whether a prefix is already declared, which lets an unused "mapN" prefix
 * be picked, and a lazy depth-first walk that yields each object before its descendants.
 */
using System.Collections.Generic;
using System.Linq;
using UXDivers.Xaml;

namespace UXDivers.Gorilla.Utils
{
	internal static class XamlHelpers
	{
		public static bool HasNamespaceWithPrefix (XamlDocument document, string prefix)
		{
			return document.GetNamespaceDeclarations ().Any (ns => ns.LocalAlias == prefix);
		}

		/// <summary>
		/// The object and every object below it, depth first.
		/// </summary>
		public static IEnumerable<XamlObject> GetAllObjects (XamlObject root)
		{
			yield return root;
			foreach (var child in root.Children) {
				foreach (var obj in GetAllObjects (child)) {
					yield return obj;
				}
			}
		}
	}
}
