namespace UXDivers.Xaml
{
	/// <summary>
	/// One step of a TransformationPlan stage; it changes the document in place.
	/// </summary>
	internal interface ITransformation
	{
		string Name { get; }

		void Transform (XamlDocument document, TransformationState state);
	}
}
