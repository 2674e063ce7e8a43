using System;
using System.Reflection;
using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// What a DataTemplate property's template must create.
	/// </summary>
	public enum DataTemplateRestriction
	{
		None,
		Cell,
		View
	}

	/// <summary>
	/// Facts about Xamarin.Forms that the player checks on the device.
	/// </summary>
	internal static class FormsFacts
	{
		public static Assembly CoreAssembly => typeof(ContentPage).GetTypeInfo().Assembly;

		/// <summary>
		/// Properties typed ImageSource (or a subclass), and string properties that Forms uses
		/// for image file names (Icon, IconImageSource, Image, Source, BackgroundImage).
		/// </summary>
		public static bool IsFormsImagePropertyHeuristic(PropertyInfo info)
		{
			if (typeof(ImageSource).GetTypeInfo().IsAssignableFrom(info.PropertyType.GetTypeInfo()))
				return true;

			if (info.PropertyType != typeof(string))
				return false;

			switch (info.Name)
			{
				case "Icon":
				case "IconImageSource":
				case "Image":
				case "Source":
				case "BackgroundImage":
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// ListView and TableView templates must create cells; the templates of the items views
		/// (CollectionView, CarouselView) and of BindableLayout must create views.
		/// </summary>
		public static DataTemplateRestriction GetRestriction(Type type, PropertyInfo info)
		{
			if (!typeof(DataTemplate).GetTypeInfo().IsAssignableFrom(info.PropertyType.GetTypeInfo()))
				return DataTemplateRestriction.None;

			if (typeof(ListView).GetTypeInfo().IsAssignableFrom(type.GetTypeInfo()) || typeof(TableView).GetTypeInfo().IsAssignableFrom(type.GetTypeInfo()))
				return DataTemplateRestriction.Cell;

			if (typeof(ItemsView).GetTypeInfo().IsAssignableFrom(type.GetTypeInfo()) || type == typeof(BindableLayout))
				return DataTemplateRestriction.View;

			return DataTemplateRestriction.None;
		}
	}
}
