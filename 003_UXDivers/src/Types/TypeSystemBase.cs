/*
 * Finds a type by namespace and name, either across every assembly a subclass supplies or in one
 * named assembly. Subclasses provide the logger and the assembly lookup. A type that can't be
 * found still gives a TypeInformationImpl, marked unavailable, so callers read Available instead
 * of testing for null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UXDivers.Utils;

namespace UXDivers.Types
{
	internal abstract class TypeSystemBase : ITypeSystem
	{
		public const string LogPrefix = "[Type System]";

		public TypeInformation ResolveType (string name, string @namespace)
		{
			// An empty namespace leaves the name as it is; "Xamarin.Forms" with "Label" gives
			// "Xamarin.Forms.Label".
			var fullName = string.IsNullOrEmpty (@namespace) ? name : string.Format ("{0}.{1}", @namespace, name);
			Logger.VerboseFormat ("{0} Resolving '{1}.{2}'", LogPrefix, @namespace, name);

			var assemblies = GetAllAssemblies ();
			// Assemblies are tried in the order GetAllAssemblies yields them, and the first one
			// that has the type wins.
			foreach (var assembly in assemblies) {
				var type = assembly.GetType (fullName);
				if (type != null) {
					Logger.VerboseFormat ("{0} Type '{1}' found in assembly '{2}'.", LogPrefix, fullName, assembly.FullName);
					return new TypeInformationImpl (type, this);
				}
			}

			// When no assembly has the type, the reason is RefInCode and the assembly in the
			// description is null.
			return new TypeInformationImpl (UnavailableReason.RefInCode, null, fullName);
		}

		public abstract ILogger Logger { get; }
		protected abstract IEnumerable<Assembly> GetAllAssemblies ();
		protected abstract Assembly GetAssembly (string name);

		public TypeInformation ResolveType (string name, string @namespace, string assemblyName)
		{
			Logger.VerboseFormat ("{0} Resolving '{1}.{2}' from '{3}'", LogPrefix, @namespace, name, assemblyName);
			var assembly = GetAssembly (assemblyName);
			var fullName = string.IsNullOrEmpty (@namespace) ? name : string.Format ("{0}.{1}", @namespace, name);

			// A missing assembly gives AssemblyRef. An assembly that exists but lacks the type
			// gives RefInCode.
			if (assembly != null) {
				Logger.VerboseFormat ("{0} Assembly '{1}' found", LogPrefix, assemblyName);
				var type = assembly.GetType (fullName);
				if (type != null) {
					Logger.VerboseFormat ("{0} Type '{1}' found", LogPrefix, fullName);
					return new TypeInformationImpl (type, this);
				}
				Logger.VerboseFormat("{0} Type '{1}' NOT found", LogPrefix, fullName);
				return new TypeInformationImpl (UnavailableReason.RefInCode, assemblyName, fullName);
			}
			Logger.VerboseFormat("{0} Assembly '{1}' NOT found", LogPrefix, assemblyName);
			return new TypeInformationImpl (UnavailableReason.AssemblyRef, assemblyName, fullName);
		}
	}
}
