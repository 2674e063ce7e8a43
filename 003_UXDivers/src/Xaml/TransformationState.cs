using UXDivers.Utils;

namespace UXDivers.Xaml
{
	/// <summary>
	/// What the transformations of one run share: the document, the logger and the state of the
	/// run that started this one, if any.
	/// </summary>
	internal abstract class TransformationState
	{
		public abstract XamlDocument Document { get; }

		public abstract TransformationState Parent { get; }

		public abstract ILogger Logger { get; }
	}
}
