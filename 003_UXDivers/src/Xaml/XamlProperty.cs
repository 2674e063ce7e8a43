namespace UXDivers.Xaml
{
	/// <summary>
	/// An attribute of an object element, such as Text="Hi" or xmlns:x="...".
	/// </summary>
	internal abstract class XamlProperty
	{
		/// <summary>
		/// The name as written, prefix included, e.g. "xmlns:x" or "Grid.Row".
		/// </summary>
		public abstract string FullName { get; }

		public abstract string Value { get; }
	}
}
