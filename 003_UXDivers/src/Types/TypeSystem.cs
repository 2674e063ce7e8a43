using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UXDivers.Utils;

namespace UXDivers.Types
{
	/// <summary>
	/// A type system over a fixed list of assemblies, searched in the order given.
	/// </summary>
	internal class TypeSystem : TypeSystemBase
	{
		private readonly Assembly[] _assemblies;
		private readonly ILogger _logger;

		public TypeSystem (Assembly[] assemblies, ILogger logger)
		{
			_assemblies = assemblies;
			_logger = logger;
		}

		public override ILogger Logger {
			get { return _logger; }
		}

		protected override IEnumerable<Assembly> GetAllAssemblies ()
		{
			return _assemblies;
		}

		/// <summary>
		/// Matches the simple name, so "Xamarin.Forms.Core" finds the Forms core whatever its version.
		/// </summary>
		protected override Assembly GetAssembly (string name)
		{
			return _assemblies.FirstOrDefault (a => a.GetName ().Name == name);
		}
	}
}
