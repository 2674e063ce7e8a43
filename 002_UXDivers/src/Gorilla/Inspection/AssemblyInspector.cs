using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Describes the types of an assembly for the server, which checks the XAML it serves
	/// against them: each type's full name, base type, settable properties, the properties that
	/// take images, the DataTemplate properties with a restriction, and the events (the server
	/// strips handlers of events from what it serves, since a preview has no code-behind).
	/// Generic types keep their arity suffix, e.g. "Xamarin.Forms.OnPlatform`1".
	/// </summary>
	internal static class AssemblyInspector
	{
		private class TypeDescription
		{
			public string name;
			public string baseType;
			public bool isAbstract;
			public string[] properties;
			public string[] images;
			public Dictionary<string, DataTemplateRestriction> restrictions;
			public string[] events;
		}

		/// <summary>
		/// With publicOnly, only public types are described; XAML cannot name the others.
		/// </summary>
		public static string ExtractAssembly(Assembly assembly, InspectorState state, bool publicOnly)
		{
			state.SeeAssembly(assembly);

			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				types = ex.Types.Where(t => t != null).ToArray();
			}

			var descriptions = new List<TypeDescription>();
			foreach (var type in types)
			{
				if ((publicOnly && !type.IsPublic) || type.IsInterface || type.FullName == null)
					continue;

				state.SeeType(type);

				var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.GetIndexParameters().Length == 0)
					.GroupBy(p => p.Name).Select(g => g.First())
					.ToArray();

				var restrictions = new Dictionary<string, DataTemplateRestriction>();
				if (state.RestrictionAnalyzer != null)
					foreach (var property in properties)
					{
						var restriction = state.RestrictionAnalyzer(type, property);
						if (restriction != DataTemplateRestriction.None)
							restrictions[property.Name] = restriction;
					}

				descriptions.Add(new TypeDescription
				{
					name = type.FullName,
					baseType = type.BaseType?.FullName,
					isAbstract = type.IsAbstract,
					properties = properties.Where(p => p.CanWrite || typeof(System.Collections.IEnumerable).IsAssignableFrom(p.PropertyType)).Select(p => p.Name).ToArray(),
					images = properties.Where(p => state.ImageAnalyzer(p)).Select(p => p.Name).ToArray(),
					restrictions = restrictions.Count == 0 ? null : restrictions,
					events = type.GetEvents(BindingFlags.Public | BindingFlags.Instance).Select(e => e.Name).Distinct().ToArray()
				});
			}

			return JsonConvert.SerializeObject(descriptions, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
		}
	}
}
