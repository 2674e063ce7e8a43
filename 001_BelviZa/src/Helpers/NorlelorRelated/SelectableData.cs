using Xamarin.Forms;

namespace BelviZa.Helpers.NorlelorRelated
{
    /// <summary>
    /// A generic placeholder for data that can be selected; the class has no members.
    /// </summary>
    public class SelectableData<T>
    {
        public SelectableData()
        {
        }
    }
}
