/*
 * Runs transformation plans over XAML documents, either from text or from an already parsed
 * document, with the traversal left to TransformEngine. The logger and the XamlManager are both
 * created on first use. The XamlManager builds its type system from the coordinator's known
 * assemblies once and then reuses it for every later call.
 */
namespace UXDivers.Xaml.Platform
{
	internal class TransformManager : TransformEngine, ITransformationManager
	{
		private XamlManager _xamlManager;
		private Utils.ILogger _logger;
		
		protected override Utils.ILogger Logger {
			get {
				if (_logger == null) {
					_logger = new UXDivers.Utils.LoggerWrapper ();
				}
				return _logger;
			}
		}

		protected override IXamlManager XamlManager {
			get {
				if (_xamlManager == null) {
					// Reading Logger here creates the logger first, so the type system and the
					// XamlManager share one instance.
					var ts = new UXDivers.Types.TypeSystem (Gorilla.Coordinator.Instance.GetKnownAssemblies(), Logger);
					_xamlManager = new XamlManager (ts, Logger);
				}
				return _xamlManager;
			}
		}
		

		protected override TransformationStateImpl CreateState (XamlDocument document, TransformationStateImpl parent)
		{
			return new TransformationStateImpl (document, parent, XamlManager, Logger);
		}

		/// <summary>
		/// These pre- and post-processing hooks do nothing here.
		/// </summary>
		protected override void BeforeProcessing (XamlDocument document, TransformationStateImpl state)
		{
			
		}

		protected override void AfterProcessing (XamlDocument document, TransformationStateImpl state)
		{
			
		}
		
		public string Process (string xaml, TransformationPlan plan)
		{
			return Process (xaml, plan, null);
		}

		public string Process (string xaml, TransformationPlan plan, TransformationState parent)
		{
			// Parses the text, transforms the parsed tree in place, and then gives it back as
			// unindented XML.
			var doc = XamlManager.Read (xaml);
			ProcessInternal (doc, plan, parent);
			return doc.GetXml ();	
		}

		public void ProcessDocument (XamlDocument document, TransformationPlan plan)
		{
			ProcessDocument (document, plan, null);
		}

		public void ProcessDocument (XamlDocument document, TransformationPlan plan, TransformationState parent)
		{
			ProcessInternal (document, plan, parent);
		}
	}
}
