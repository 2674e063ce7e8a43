/*
 * Describes a type that the type system looked up. A resolved type wraps its reflected
 * System.Type, and an unresolved one keeps only a reason and a text description. Callers use it to
 * test for markup extensions, to find the content property, and to compare types by inheritance.
 */
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Types
{
	internal class TypeInformationImpl : TypeInformation
	{
		private const string ResourceDictionaryFullName = "Xamarin.Forms.ResourceDictionary";
		private readonly TypeSystemBase _ts;
		private readonly Type _type;
		private readonly UnavailableReason _unavailableReason;
		private readonly string _unavailableDescription;


		/// <summary>
		/// A type built this way counts as available because it has a non-null System.Type.
		/// </summary>
		public TypeInformationImpl (System.Type type, TypeSystemBase ts)
		{
			_type = type;
			_ts = ts;
		}

		/// <summary>
		/// With no System.Type, Available is false. For example, ("Foo.dll", "A.B") gives the
		/// description "assembly: Foo.dll; type=A.B".
		/// </summary>
		public TypeInformationImpl (UnavailableReason reason, string assembly, string typeName)
		{
			_unavailableReason = reason;
			_unavailableDescription = string.Format ("assembly: {0}; type={1}", assembly, typeName);
		}

		public Type Type {
			get { return _type; }
		}

		public override bool Available {
			get { return _type != null; }
		}

		public override UnavailableReason UnavailableReason {
			get { return _unavailableReason; }
		}

		public override string UnavailableTypeDescription {
			get { return _unavailableDescription; }
		}
		
		/// <summary>
		/// Only an available type can be tested, because the check needs a real System.Type.
		/// </summary>
		public override bool IsMarkupExtension ()
		{
			if (!Available) {
				throw new InvalidOperationException (string.Format ("Type '{0}' is unavailable", UnavailableTypeDescription));
			}

			return typeof(IMarkupExtension).IsAssignableFrom (_type);
		}
		
		public override PropertyInformation GetContentProperty()
		{
			// The ContentPropertyAttribute names the property that receives an element's child
			// content.
			var attribute = _type.GetCustomAttribute<ContentPropertyAttribute> ();
			if (attribute != null) {
				var name = attribute.Name;
				_ts.Logger.VerboseFormat ("{0} Content Property '{1}' found for type '{2}'", TypeSystemBase.LogPrefix, name, _type.FullName);
				try {
					var property = _type.GetProperty (name);
					return new PropertyInformationImpl (property, _ts);
				} catch (AmbiguousMatchException) {
					_ts.Logger.VerboseFormat("{0} Ambiguos match found resolving property '{1}'", TypeSystemBase.LogPrefix, name);
					var property = _type.GetProperties ().First (p => p.Name == name);
					_ts.Logger.VerboseFormat ("{0} Ambiguos match resolved using property declared in '{1}'", TypeSystemBase.LogPrefix, property.DeclaringType.FullName);
					return new PropertyInformationImpl (property, _ts);
				} catch (Exception ex) {
					_ts.Logger.Warn (ex, string.Format("{0} Error obtaining content PropertyInfo", TypeSystemBase.LogPrefix) );
					return null;
				}

			}
			
			// ResourceDictionary gets a content property called "Values" even without the
			// attribute. That property is name-only and has no PropertyInfo behind it.
			if (Type.FullName == ResourceDictionaryFullName) {
				return new PropertyInformationImpl ("Values", _ts);
			}

			return null;
		}

		/// <summary>
		/// Gives false when either type is unavailable, true for the same type, and true when this
		/// type derives from the other.
		/// </summary>
		public override bool IsSubclassOfOrEqualTo (TypeInformation other)
		{
			var otherImpl = (TypeInformationImpl)other;
			return _type != null && otherImpl._type != null && (_type == otherImpl._type || _type.IsSubclassOf (otherImpl._type));
		}

	}
}
