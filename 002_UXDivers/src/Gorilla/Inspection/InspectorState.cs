using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// The analyzers of one assembly's inspection, and what the inspection saw of its version
	/// (read for Xamarin.Forms, isForms).
	/// </summary>
	internal class InspectorState
	{
		/// <summary>
		/// Types that appeared in a Forms version, newest first: their presence gives the lowest
		/// version the assembly can be when it does not state its own.
		/// </summary>
		private static readonly KeyValuePair<string, string>[] FormsMilestones =
		{
			new KeyValuePair<string, string>("Xamarin.Forms.Shapes.Shape", "4.7"),
			new KeyValuePair<string, string>("Xamarin.Forms.RadioButton", "4.6"),
			new KeyValuePair<string, string>("Xamarin.Forms.SwipeView", "4.4"),
			new KeyValuePair<string, string>("Xamarin.Forms.CollectionView", "4.0"),
			new KeyValuePair<string, string>("Xamarin.Forms.Shell", "4.0"),
			new KeyValuePair<string, string>("Xamarin.Forms.FlexLayout", "3.0"),
		};

		private readonly HashSet<string> _seenTypes = new HashSet<string>();
		private string _statedVersion;

		public InspectorState(bool isForms, Func<PropertyInfo, bool> imageAnalyzer, Func<Type, PropertyInfo, DataTemplateRestriction> restrictionAnalyzer)
		{
			ImageAnalyzer = imageAnalyzer;
			RestrictionAnalyzer = restrictionAnalyzer;
		}

		public Func<PropertyInfo, bool> ImageAnalyzer { get; }

		/// <summary>
		/// Null when no property of the assembly has a restriction to find.
		/// </summary>
		public Func<Type, PropertyInfo, DataTemplateRestriction> RestrictionAnalyzer { get; }

		internal void SeeAssembly(Assembly assembly)
		{
			_statedVersion = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;
		}

		internal void SeeType(Type type)
		{
			_seenTypes.Add(type.FullName);
		}

		/// <summary>
		/// The version the inspected Forms assembly states (full), else the lowest version its
		/// types allow (not full), as qualifiers followed by the version. The qualifier "min" marks
		/// an inferred version.
		/// </summary>
		public string[] GetFormsVersion(out bool full)
		{
			full = _statedVersion != null;
			if (full)
				return new[] { _statedVersion };

			var milestone = FormsMilestones.FirstOrDefault(m => _seenTypes.Contains(m.Key));
			return new[] { "min", milestone.Value ?? "2.0" };
		}
	}
}
