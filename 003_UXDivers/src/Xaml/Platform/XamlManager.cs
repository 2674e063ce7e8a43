/*
 * Gives XamlManagerBase the type system and logger passed in at construction, and returns the same
 * two instances for the life of the manager.
 */
using UXDivers.Types;
using UXDivers.Utils;

namespace UXDivers.Xaml.Platform
{
	internal class XamlManager : XamlManagerBase
	{
		private readonly ITypeSystem _typeSystem;
		private readonly ILogger _logger;

		public XamlManager (ITypeSystem typeSystem, ILogger logger)
		{
			_typeSystem = typeSystem;
			_logger = logger;
		}

		public override ITypeSystem TypeSystem {
			get { return _typeSystem; }
		}

		public override ILogger Logger {
			get { return _logger; }
		}
	}
}
