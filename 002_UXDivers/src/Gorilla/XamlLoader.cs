using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Loads previewed XAML with the Forms XAML loader.
	/// </summary>
	internal class XamlLoader
	{
		private const string FormsXmlNamespaceUri = "http://xamarin.com/schemas/2014/forms";
		private static readonly Regex ClrNamespaceDeclaration = new Regex(@"(xmlns(?::[\w.-]+)?\s*=\s*"")clr-namespace:([^"";]+)""");

		/// <summary>
		/// The Forms loader keeps going past errors, handing each to ResourceLoader's exception
		/// handler, while that handler is set; the handler is internal to Forms.
		/// </summary>
		private static readonly PropertyInfo ExceptionHandlerProperty = typeof(ResourceLoader).GetProperty("ExceptionHandler2", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

		/// <summary>
		/// With a tracker, errors are recorded in it and loading goes on with the rest of the
		/// XAML; without one the first error is thrown.
		/// </summary>
		public void Load(object view, string xaml, PayloadErrorTracker tracker)
		{
			xaml = CompleteClrNamespaces(xaml);
			if (tracker == null)
			{
				view.LoadFromXaml(xaml);
				return;
			}

			var previous = ExceptionHandlerProperty.GetValue(null);
			ExceptionHandlerProperty.SetValue(null, new Action<(Exception exception, string filepath)>(e => tracker.Add(e.exception)));
			try
			{
				view.LoadFromXaml(xaml);
			}
			finally
			{
				ExceptionHandlerProperty.SetValue(null, previous);
			}
		}

		/// <summary>
		/// Loads the resources of an App.xaml (the content of its Application.Resources) into the
		/// dictionary. The xmlns declarations of the Application element are carried over.
		/// </summary>
		public void LoadResourceDictionary(ResourceDictionary dictionary, string appXaml)
		{
			var doc = new XmlDocument();
			doc.LoadXml(appXaml);
			var application = doc.DocumentElement;
			var resources = application.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Application.Resources");
			if (resources == null)
				return;

			var children = resources.ChildNodes.OfType<XmlElement>().ToList();
			XmlElement root;
			if (children.Count == 1 && children[0].LocalName == "ResourceDictionary")
			{
				root = children[0];
			}
			else
			{
				root = doc.CreateElement("ResourceDictionary", FormsXmlNamespaceUri);
				foreach (var child in resources.ChildNodes.Cast<XmlNode>().ToList())
					root.AppendChild(child);
			}

			foreach (var xmlns in application.Attributes.Cast<XmlAttribute>().Where(a => a.Name == "xmlns" || a.Prefix == "xmlns"))
				if (!root.HasAttribute(xmlns.Name))
					root.SetAttribute(xmlns.Name, xmlns.Value);

			dictionary.LoadFromXaml(CompleteClrNamespaces(root.OuterXml));
		}

		/// <summary>
		/// Forms looks the types of a "clr-namespace:NS" declaration without an assembly up in the
		/// assembly of the root object's class. A preview's root is a plain Forms page (x:Class is
		/// gone), so such declarations get the known assembly that defines NS.
		/// </summary>
		private static string CompleteClrNamespaces(string xaml)
		{
			return ClrNamespaceDeclaration.Replace(xaml, match =>
			{
				var ns = match.Groups[2].Value.Trim();
				var assembly = Coordinator.Instance.GetKnownAssemblies().FirstOrDefault(a => a.GetTypes().Any(t => t.Namespace == ns));
				return assembly == null ? match.Value : string.Format("{0}clr-namespace:{1};assembly={2}\"", match.Groups[1].Value, ns, assembly.GetName().Name);
			});
		}

	}
}
