/*
 * A property of a resolved type; only its name is exposed.
 */
namespace UXDivers.Types
{
	internal abstract class PropertyInformation
	{
		public abstract string Name { get; }
	}
}
