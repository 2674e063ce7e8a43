/*
 * Every time Uri is set, it is parsed into the CLR namespace and assembly parts, so the derived
 * properties always match the URI. The three-argument constructor builds the URI the other way:
 * ("map0", "Foo.Bar", "Lib") gives "clr-namespace:Foo.Bar;assembly=Lib", which parses back to
 * Namespace "Foo.Bar" and AssemblyName "Lib".
 */
namespace UXDivers.Xaml
{
	/// <summary>
	/// An xmlns declaration: its prefix (null for the default namespace) and its URI. A
	/// "clr-namespace:NS;assembly=ASM" or "using:NS" URI also gives the CLR namespace and the
	/// assembly (null when the declaration names none).
	/// </summary>
	internal class XmlNamespace
	{
		private const string ClrNamespacePrefix = "clr-namespace:";
		private const string UsingPrefix = "using:";
		private const string AssemblyPrefix = "assembly=";
		private string _uri;

		public XmlNamespace (string alias, string @namespace, string assembly)
			: this (alias, assembly == null ? ClrNamespacePrefix + @namespace : string.Format ("{0}{1};{2}{3}", ClrNamespacePrefix, @namespace, AssemblyPrefix, assembly))
		{
		}

		public XmlNamespace (string alias, string uri)
		{
			LocalAlias = alias;
			Uri = uri;
		}

		public string LocalAlias { get; }

		public string Uri {
			get { return _uri; }
			protected set {
				_uri = value;
				// The derived values are cleared first, so a null or non-CLR URI leaves nothing
				// behind from an earlier value.
				Namespace = null;
				AssemblyName = null;
				IsClrNamespaceBased = false;
				if (value == null) {
					return;
				}

				string rest = null;
				if (value.StartsWith (ClrNamespacePrefix, System.StringComparison.Ordinal)) {
					rest = value.Substring (ClrNamespacePrefix.Length);
				} else if (value.StartsWith (UsingPrefix, System.StringComparison.Ordinal)) {
					rest = value.Substring (UsingPrefix.Length);
				}
				if (rest == null) {
					return;
				}

				IsClrNamespaceBased = true;
				var parts = rest.Split (';');
				Namespace = parts [0].Trim ();
				// Only the parts after the first are checked for "assembly="; any other part is
				// ignored, and when several parts name an assembly the last one is kept. Example:
				// "clr-namespace: A.B ; assembly= C" gives Namespace "A.B" and AssemblyName "C".
				for (int i = 1; i < parts.Length; i++) {
					var part = parts [i].Trim ();
					if (part.StartsWith (AssemblyPrefix, System.StringComparison.Ordinal)) {
						AssemblyName = part.Substring (AssemblyPrefix.Length).Trim ();
					}
				}
			}
		}

		public bool IsClrNamespaceBased { get; private set; }

		public string Namespace { get; private set; }

		public string AssemblyName { get; private set; }
	}
}
