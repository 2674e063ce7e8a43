using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Newtonsoft.Json.Linq;

namespace UXDivers.Gorilla.SDK
{
	/// <summary>
	/// Sample data as plain objects that Forms bindings read with plain paths: each JSON object is
	/// an instance of a class made at run time with one object-typed property per member (one class
	/// for each set of member names), arrays are lists and values stay as they are.
	/// </summary>
	public class JsonLoader : IJsonLoader
	{
		private static readonly ModuleBuilder Module = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("SampleData"), AssemblyBuilderAccess.Run).DefineDynamicModule("SampleData");
		private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

		public object LoadObject(string json)
		{
			return ToObject(JToken.Parse(json));
		}

		private static object ToObject(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var properties = ((JObject)token).Properties().ToList();
					var instance = Activator.CreateInstance(GetType(properties.Select(p => p.Name).ToArray()));
					foreach (var property in properties)
						instance.GetType().GetProperty(property.Name).SetValue(instance, ToObject(property.Value));
					return instance;
				case JTokenType.Array:
					return token.Select(ToObject).ToList();
				default:
					return ((JValue)token).Value;
			}
		}

		private static Type GetType(string[] names)
		{
			var key = string.Join("\n", names);
			lock (Types)
			{
				Type type;
				if (!Types.TryGetValue(key, out type))
				{
					var builder = Module.DefineType("SampleObject" + Types.Count, TypeAttributes.Public | TypeAttributes.Class);
					foreach (var name in names)
						DefineProperty(builder, name);
					Types[key] = type = builder.CreateType();
				}

				return type;
			}
		}

		private static void DefineProperty(TypeBuilder builder, string name)
		{
			const MethodAttributes accessor = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;
			var field = builder.DefineField("_" + name, typeof(object), FieldAttributes.Private);
			var property = builder.DefineProperty(name, PropertyAttributes.None, typeof(object), null);

			var getter = builder.DefineMethod("get_" + name, accessor, typeof(object), Type.EmptyTypes);
			var il = getter.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldfld, field);
			il.Emit(OpCodes.Ret);
			property.SetGetMethod(getter);

			var setter = builder.DefineMethod("set_" + name, accessor, null, new[] { typeof(object) });
			il = setter.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldarg_1);
			il.Emit(OpCodes.Stfld, field);
			il.Emit(OpCodes.Ret);
			property.SetSetMethod(setter);
		}
	}

	/// <summary>
	/// Reads a member of an object that JsonLoader made.
	/// </summary>
	public class JsonInspector : IJsonInspector
	{
		public object GetProperty(object obj, string name)
		{
			return obj?.GetType().GetProperty(name)?.GetValue(obj);
		}
	}
}
