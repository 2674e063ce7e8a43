namespace UXDivers.Xaml
{
	/// <summary>
	/// Runs a TransformationPlan over XAML text or a document read before.
	/// </summary>
	internal interface ITransformationManager
	{
		string Process (string xaml, TransformationPlan plan);

		string Process (string xaml, TransformationPlan plan, TransformationState parent);

		void ProcessDocument (XamlDocument document, TransformationPlan plan);

		void ProcessDocument (XamlDocument document, TransformationPlan plan, TransformationState parent);
	}
}
