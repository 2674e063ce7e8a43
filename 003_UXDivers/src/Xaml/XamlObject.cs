using System.Collections.Generic;

namespace UXDivers.Xaml
{
	/// <summary>
	/// An object element of a XAML document, such as &lt;Label&gt; or &lt;local:MyView&gt;.
	/// </summary>
	internal abstract class XamlObject
	{
		/// <summary>
		/// The xmlns prefix, null for the default namespace.
		/// </summary>
		public abstract string Prefix { get; }

		public abstract string Name { get; }

		/// <summary>
		/// The object elements nested in this one, directly or inside property elements.
		/// </summary>
		public abstract IEnumerable<XamlObject> Children { get; }

		public abstract XamlProperty CreateProperty (string name, string value);

		/// <summary>
		/// Changes the element's type, and with it the property elements that name the old type.
		/// </summary>
		public abstract void Rename (string prefix, string name);
	}
}
