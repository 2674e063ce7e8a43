using System;
using System.Linq;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// An assembly version as the server matches it: the version text, qualifiers that tell
	/// builds of one version apart, and whether the version is exact (full) or inferred.
	/// </summary>
	public class GVersion
	{
		public string version;
		public string[] qualifiers;
		public bool full;

		public GVersion()
		{
		}

		public GVersion(Version version)
			: this(version.ToString(), null, true)
		{
		}

		public GVersion(string version, string[] qualifiers, bool full)
		{
			this.version = version;
			this.qualifiers = qualifiers;
			this.full = full;
		}

		public bool Matches(GVersion other)
		{
			return other != null && version == other.version &&
				(qualifiers ?? new string[0]).SequenceEqual(other.qualifiers ?? new string[0]);
		}
	}

	/// <summary>
	/// An assembly of the player, as sent to the server.
	/// </summary>
	public class GAssembly
	{
		public string name;
		public GVersion version;
		public string fullName;

		public GAssembly(string name, GVersion version, string fullName)
		{
			this.name = name;
			this.version = version;
			this.fullName = fullName;
		}
	}

	/// <summary>
	/// An assembly whose types the server already holds, at the versions listed.
	/// </summary>
	public class GAssemblySupport
	{
		public string name;
		public GVersion[] versions;

		public bool HasVersion(GVersion version)
		{
			return versions != null && versions.Any(v => v.Matches(version));
		}
	}

	/// <summary>
	/// The player's answer about its assemblies: types[i] describes assemblies[i], or is null
	/// when the server already holds those types.
	/// </summary>
	public class AssemblyInformation
	{
		public GAssembly[] assemblies;
		public string[] types;

		public AssemblyInformation(GAssembly[] assemblies, string[] types)
		{
			this.assemblies = assemblies;
			this.types = types;
		}
	}
}
