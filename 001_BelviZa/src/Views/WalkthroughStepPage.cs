/*
 * Declares the bindable values a walkthrough step shows: a header, body text, an icon glyph and
 * its colour, and a button caption and background colour. Each value is a BindableProperty behind
 * a CLR wrapper that reads and writes through GetValue and SetValue, so bindings see every change.
 * The base constructor runs first, so the dialogs' resources are in place before a derived step's
 * constructor body runs.
 */
using Xamarin.Forms;

namespace BelviZa
{
    /// <summary>
    /// One step of a walkthrough: the values a step's XAML sets. Its BindingContext is the
    /// walkthrough's view model, so the step binds these through its own x:Name.
    /// </summary>
    public abstract class WalkthroughStepPage : ContentPage
    {
        /// <summary>
        /// String values default to null and colours to Color.Default, which leaves the platform's
        /// own colour.
        /// </summary>
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(string), typeof(WalkthroughStepPage), default(string));

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(WalkthroughStepPage), default(string));

        /// <summary>
        /// Takes a glyph string such as the IconFont constants.
        /// </summary>
        public static readonly BindableProperty IconTextProperty =
            BindableProperty.Create(nameof(IconText), typeof(string), typeof(WalkthroughStepPage), default(string));

        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(WalkthroughStepPage), Color.Default);

        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(WalkthroughStepPage), default(string));

        public static readonly BindableProperty ButtonBackgroundColorProperty =
            BindableProperty.Create(nameof(ButtonBackgroundColor), typeof(Color), typeof(WalkthroughStepPage), Color.Default);

        /// <summary>
        /// The step's close icon takes its style, IconCloseLabelStyle, from the dialogs' resources.
        /// </summary>
        protected WalkthroughStepPage()
        {
            // Assigning a new dictionary replaces whatever Resources held, so a step that assigns
            // another one later drops the dialog styles.
            Resources = new DialogsResources();
        }

        /// <summary>
        /// The casts in these getters hold because each property was registered with the same type.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string IconText
        {
            get { return (string)GetValue(IconTextProperty); }
            set { SetValue(IconTextProperty, value); }
        }

        public Color IconColor
        {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public Color ButtonBackgroundColor
        {
            get { return (Color)GetValue(ButtonBackgroundColorProperty); }
            set { SetValue(ButtonBackgroundColorProperty, value); }
        }
    }
}
