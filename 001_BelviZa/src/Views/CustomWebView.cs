using Xamarin.Forms;

namespace BelviZa
{
    /// <summary>
    /// Web view that shows the document named by Uri, e.g. "BelviZa.pdf".
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(CustomWebView), default(string),
                propertyChanged: (bindable, oldValue, newValue) => ((CustomWebView)bindable).Source = new UrlWebViewSource { Url = (string)newValue });

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
