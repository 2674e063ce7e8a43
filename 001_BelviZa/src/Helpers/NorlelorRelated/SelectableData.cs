using Xamarin.Forms;

namespace BelviZa.Helpers.NorlelorRelated
{
    /// <summary>
    /// The type parameter is named DriverSearchViewModel but is only a generic placeholder; the
    /// class has no members.
    /// </summary>
    public class SelectableData<DriverSearchViewModel>
    {
        public SelectableData()
        {
        }
    }
}
