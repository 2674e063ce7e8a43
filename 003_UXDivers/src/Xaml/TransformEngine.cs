using UXDivers.Utils;

namespace UXDivers.Xaml
{
	/// <summary>
	/// Applies the stages of a plan in order, and the transformations of each stage in order,
	/// to one document.
	/// </summary>
	internal abstract class TransformEngine
	{
		protected abstract ILogger Logger { get; }

		protected abstract IXamlManager XamlManager { get; }

		protected abstract TransformationStateImpl CreateState (XamlDocument document, TransformationStateImpl parent);

		protected abstract void BeforeProcessing (XamlDocument document, TransformationStateImpl state);

		protected abstract void AfterProcessing (XamlDocument document, TransformationStateImpl state);

		/// <summary>
		/// The plan's stages are copied first, so a plan changed while it runs does not affect
		/// this run.
		/// </summary>
		protected void ProcessInternal (XamlDocument document, TransformationPlan plan, TransformationState parent)
		{
			var state = CreateState (document, parent as TransformationStateImpl);
			BeforeProcessing (document, state);
			foreach (var stage in plan.Clone ()) {
				Logger.VerboseFormat ("[Transform] Stage '{0}'", stage.Name);
				foreach (var transformation in stage.Transformations) {
					Logger.VerboseFormat ("[Transform] Applying '{0}'", transformation.Name);
					transformation.Transform (document, state);
				}
			}
			AfterProcessing (document, state);
		}
	}
}
