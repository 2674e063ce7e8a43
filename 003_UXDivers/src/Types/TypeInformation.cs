/*
 * A resolved type; when Available is false, UnavailableReason and a description say why, and it
 * answers markup-extension, content-property and subtype queries.
 */
namespace UXDivers.Types
{
	internal abstract class TypeInformation
	{
		public abstract bool Available { get; }

		public abstract UnavailableReason UnavailableReason { get; }

		public abstract string UnavailableTypeDescription { get; }

		public abstract bool IsMarkupExtension ();

		public abstract PropertyInformation GetContentProperty ();

		public abstract bool IsSubclassOfOrEqualTo (TypeInformation other);
	}
}
