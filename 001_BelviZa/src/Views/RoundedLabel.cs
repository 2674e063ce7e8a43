using Xamarin.Forms;

namespace BelviZa
{
    /// <summary>
    /// Label for inline messages such as validation errors; the rounded look comes from the
    /// style it is given.
    /// </summary>
    public class RoundedLabel : Label
    {
    }
}
