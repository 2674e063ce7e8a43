using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Xamarin.Forms;

namespace BelviZa
{
    public partial class PassRecoveryPage : ContentPage
    {
    }
}
