// Stand-in for the Acr.UserDialogs package; the device stand-in shows its loading indicator.
using Xamarin.Essentials;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogs();

        bool showing;

        /// <summary>
        /// Ignores maskType, which the package applies behind the loading indicator.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            showing = true;
            Hardware.Screen("loading: " + title);
        }

        public void HideLoading()
        {
            if (showing)
                Hardware.Screen("loading hidden");
            showing = false;
        }
    }
}
