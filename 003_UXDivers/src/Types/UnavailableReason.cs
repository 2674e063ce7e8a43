namespace UXDivers.Types
{
	internal enum UnavailableReason
	{
		None,
		/// <summary>The assembly was found but does not hold the type.</summary>
		RefInCode,
		/// <summary>The assembly is not among the known ones.</summary>
		AssemblyRef
	}
}
