// Stand-in for the FFImageLoading.Forms package (FFImageLoading.Forms.CachedImage), which NuGet does not serve here.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
	/// <summary>
	/// Only holds its bindable properties: setting Source loads and shows nothing here, whereas the
	/// package's view loads the image.
	/// </summary>
	public class CachedImage : View
	{
		public static readonly BindableProperty SourceProperty =
			BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null);

		public static readonly BindableProperty AspectProperty =
			BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

		public static readonly BindableProperty TransformationsProperty =
			BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage),
				null, defaultValueCreator: bindable => new List<ITransformation>());

		[TypeConverter(typeof(ImageSourceConverter))]
		public ImageSource Source
		{
			get { return (ImageSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public Aspect Aspect
		{
			get { return (Aspect)GetValue(AspectProperty); }
			set { SetValue(AspectProperty, value); }
		}

		public List<ITransformation> Transformations
		{
			get { return (List<ITransformation>)GetValue(TransformationsProperty); }
			set { SetValue(TransformationsProperty, value); }
		}
	}
}
