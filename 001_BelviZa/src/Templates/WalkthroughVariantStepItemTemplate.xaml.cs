/*
 * A walkthrough step page whose layout comes from its compiled XAML and whose background image is
 * a bindable property, so it can be set by a binding or a style as well as from code.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
	/// <summary>
	/// A walkthrough step in white over a background image.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WalkthroughVariantStepItemTemplate : WalkthroughStepPage
	{
		/// <summary>
		/// The default is null, which leaves the step without a background image.
		/// </summary>
		public static readonly BindableProperty StepBackgroundImageProperty =
			BindableProperty.Create(nameof(StepBackgroundImage), typeof(ImageSource), typeof(WalkthroughVariantStepItemTemplate), default(ImageSource));

		public WalkthroughVariantStepItemTemplate()
		{
			InitializeComponent();
		}

		public ImageSource StepBackgroundImage
		{
			get { return (ImageSource)GetValue(StepBackgroundImageProperty); }
			set { SetValue(StepBackgroundImageProperty, value); }
		}
	}
}
