using Xamarin.Forms;

namespace BelviZa
{
    /// <summary>
    /// A walkthrough: its steps are the pages of this carousel. It is opened modally, so closing
    /// pops it off the modal stack.
    /// </summary>
    public class WalkthroughBasePage : CarouselPage
    {
        /// <summary>
        /// Shows the next step; on the last step it closes the walkthrough instead.
        /// </summary>
        protected void MoveNext()
        {
            int index = Children.IndexOf(CurrentPage);
            if (index == Children.Count - 1)
                Close();
            else
                CurrentPage = Children[index + 1];
        }

        protected async void Close()
        {
            await Navigation.PopModalAsync();
        }
    }
}
