using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelviZa
{
    /// <summary>
    /// Commands of the walkthrough steps: each step's button moves on (the page closes after its
    /// last step) and each step's close icon ends the walkthrough.
    /// </summary>
    public class WalkthroughViewModel
    {
        public WalkthroughViewModel(Action close, Action moveNext)
        {
            CloseCommand = new Command(close);
            MoveNextCommand = new Command(moveNext);
        }

        public ICommand CloseCommand { get; }

        public ICommand MoveNextCommand { get; }
    }
}
