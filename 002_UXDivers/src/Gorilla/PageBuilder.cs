using System;
using System.Xml;
using UXDivers.Types;
using UXDivers.Utils;
using UXDivers.Xaml;
using UXDivers.Xaml.Platform;
using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Builds the previewed page from its XAML: the root element names the page's type, which is
	/// looked up in the known assemblies, created and loaded with the XAML. A root that is a View
	/// is shown within a ContentPage.
	/// </summary>
	internal class PageBuilder
	{
		public PageBuilder()
		{
			XamlLoader = new XamlLoader();
		}

		public XamlLoader XamlLoader { get; }

		public Page BuildXamlPage(string xaml, PayloadErrorTracker tracker)
		{
			var doc = new XmlDocument();
			doc.LoadXml(xaml);
			var root = doc.DocumentElement;

			var logger = new LoggerWrapper();
			var typeSystem = new TypeSystem(Coordinator.Instance.GetKnownAssemblies(), logger);
			var typeInfo = XamlHelpersInternal.ResolveType(root.LocalName, new XmlNamespaceImpl(root.Prefix, root.NamespaceURI), typeSystem, logger) as TypeInformationImpl;
			if (typeInfo == null || !typeInfo.Available)
				throw new InvalidOperationException(string.Format("Type {0} not found in xmlns {1}", root.LocalName, root.NamespaceURI));

			var instance = Activator.CreateInstance(typeInfo.Type);
			XamlLoader.Load(instance, xaml, tracker);

			var view = instance as View;
			if (view != null)
				return new ContentPage { Content = view };

			var page = instance as Page;
			if (page == null)
				throw new InvalidOperationException(string.Format("{0} is neither a Page nor a View, so it cannot be previewed.", typeInfo.Type.FullName));

			return page;
		}
	}
}
