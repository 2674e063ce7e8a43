/*
 * Carries a property's name for the type system, taken either from a reflected PropertyInfo or,
 * when there is no PropertyInfo, from a bare name string.
 */
using System.Reflection;

namespace UXDivers.Types
{
	internal class PropertyInformationImpl : PropertyInformation
	{
		private readonly TypeSystemBase _ts;
		private readonly PropertyInfo _property;

		public PropertyInformationImpl (PropertyInfo prop, TypeSystemBase ts)
		{
			_property = prop;
			_ts = ts;
			Name = prop.Name;
		}


		public PropertyInformationImpl (string propertyName, TypeSystemBase ts)
		{
			_ts = ts;
			Name = propertyName;
		}


		public override string Name {
			get;
		}
	}
}
