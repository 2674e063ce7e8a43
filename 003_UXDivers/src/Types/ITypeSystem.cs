using UXDivers.Utils;

namespace UXDivers.Types
{
	internal interface ITypeSystem
	{
		ILogger Logger { get; }

		/// <summary>
		/// Looks the type up in every known assembly.
		/// </summary>
		TypeInformation ResolveType (string name, string @namespace);

		TypeInformation ResolveType (string name, string @namespace, string assemblyName);
	}
}
