// Stand-in for the UXDivers.Grial package (TranslateExtension, GrialNavigationBar), which NuGet does not serve here.
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Grial
{
	/// <summary>
	/// {grial:Translate Key}: the string that the resource class instance stored in
	/// Application.Current.Resources["DefaultStringResources"] has under the property Key; the key itself when it has none.
	/// </summary>
	[ContentProperty("Text")]
	public class TranslateExtension : IMarkupExtension<string>
	{
		public string Text { get; set; }

		public string ProvideValue(IServiceProvider serviceProvider)
		{
			object resources = null;
			if (Text == null || Application.Current?.Resources.TryGetValue("DefaultStringResources", out resources) != true || resources == null)
				return Text;
			var property = resources.GetType().GetProperty(Text, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
			return property?.GetValue(property.GetMethod.IsStatic ? null : resources) as string ?? Text;
		}

		object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
	}

	/// <summary>
	/// A bar drawn in place of a hidden navigation bar (there is no platform renderer here).
	/// </summary>
	public class GrialNavigationBar : View
	{
		public static readonly BindableProperty UseNavigationPageBarBackgroundColorProperty =
			BindableProperty.Create(nameof(UseNavigationPageBarBackgroundColor), typeof(bool), typeof(GrialNavigationBar), false);

		public static readonly BindableProperty UseNavigationPageBarBackgroundGradientProperty =
			BindableProperty.Create(nameof(UseNavigationPageBarBackgroundGradient), typeof(bool), typeof(GrialNavigationBar), false);

		public bool UseNavigationPageBarBackgroundColor
		{
			get { return (bool)GetValue(UseNavigationPageBarBackgroundColorProperty); }
			set { SetValue(UseNavigationPageBarBackgroundColorProperty, value); }
		}

		public bool UseNavigationPageBarBackgroundGradient
		{
			get { return (bool)GetValue(UseNavigationPageBarBackgroundGradientProperty); }
			set { SetValue(UseNavigationPageBarBackgroundGradientProperty, value); }
		}
	}
}
