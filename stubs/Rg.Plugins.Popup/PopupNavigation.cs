// Stand-in for the Rg.Plugins.Popup package (PopupNavigation, IPopupNavigation, PopupNavigationEventArgs), which NuGet does not serve here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        event EventHandler<PopupNavigationEventArgs> Pushing;

        event EventHandler<PopupNavigationEventArgs> Pushed;

        event EventHandler<PopupNavigationEventArgs> Popping;

        event EventHandler<PopupNavigationEventArgs> Popped;

        /// <summary>The shown popups, the top one last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page)
        {
            Page = page;
        }

        public PopupPage Page { get; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        class PopupNavigationImpl : IPopupNavigation
        {
            readonly List<PopupPage> _popupStack = new List<PopupPage>();

            public event EventHandler<PopupNavigationEventArgs> Pushing;

            public event EventHandler<PopupNavigationEventArgs> Pushed;

            public event EventHandler<PopupNavigationEventArgs> Popping;

            public event EventHandler<PopupNavigationEventArgs> Popped;

            public IReadOnlyList<PopupPage> PopupStack
            {
                get { return _popupStack; }
            }

            /// <summary>
            /// This stub ignores animate and shows nothing: the page only joins the stack and gets
            /// Appearing, whereas Rg.Plugins.Popup adds the page to the platform's screen and
            /// animates it when animate is true.
            /// </summary>
            public async Task PushAsync(PopupPage page, bool animate = true)
            {
                if (_popupStack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");

                Pushing?.Invoke(this, new PopupNavigationEventArgs(page));
                _popupStack.Add(page);
                page.Parent = Application.Current;
                page.SendAppearing();
                Pushed?.Invoke(this, new PopupNavigationEventArgs(page));
            }

            /// <summary>
            /// Likewise animate is ignored here, and no view leaves the screen.
            /// </summary>
            public async Task PopAsync(bool animate = true)
            {
                if (_popupStack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");

                var page = _popupStack[_popupStack.Count - 1];
                Popping?.Invoke(this, new PopupNavigationEventArgs(page));
                page.SendDisappearing();
                _popupStack.Remove(page);
                page.Parent = null;
                Popped?.Invoke(this, new PopupNavigationEventArgs(page));
            }
        }
    }
}
