/*
 * The run state that TransformEngine.CreateState returns: it holds the document, the logger and
 * the enclosing run's state, and adds the XamlManager for reading further XAML. Parent is null
 * when the run has no parent or its parent is not a TransformationStateImpl, because
 * TransformEngine casts the parent with "as".
 */
using UXDivers.Utils;

namespace UXDivers.Xaml
{
	internal class TransformationStateImpl : TransformationState
	{
		private readonly XamlDocument _document;
		private readonly TransformationStateImpl _parent;
		private readonly ILogger _logger;

		public TransformationStateImpl (XamlDocument document, TransformationStateImpl parent, IXamlManager xamlManager, ILogger logger)
		{
			_document = document;
			_parent = parent;
			_logger = logger;
			XamlManager = xamlManager;
		}

		public override XamlDocument Document {
			get { return _document; }
		}

		public override TransformationState Parent {
			get { return _parent; }
		}

		public override ILogger Logger {
			get { return _logger; }
		}

		/// <summary>
		/// Lets a transformation read further XAML with the same type system.
		/// </summary>
		public IXamlManager XamlManager { get; }
	}
}
