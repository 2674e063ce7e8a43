using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Watches the page that holds an image holder; when that page goes away (disappears), the
	/// holder's image downloads still in flight are cancelled.
	/// </summary>
	internal class PageRemovalObserver
	{
		private readonly VisualElement _element;
		private Page _page;

		public PageRemovalObserver(VisualElement element)
		{
			_element = element;
			_element.PropertyChanged += ElementPropertyChanged;
			Hook();
		}

		public void Detach()
		{
			_element.PropertyChanged -= ElementPropertyChanged;
			Unhook();
		}

		private void ElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Element.Parent))
				Hook();
		}

		private void Hook()
		{
			Element current = _element;
			while (current != null && !(current is Page))
				current = current.Parent;

			if (current == _page)
				return;

			Unhook();
			_page = (Page)current;
			if (_page != null)
				_page.Disappearing += PageDisappearing;
		}

		private void Unhook()
		{
			if (_page != null)
				_page.Disappearing -= PageDisappearing;
			_page = null;
		}

		private void PageDisappearing(object sender, System.EventArgs e)
		{
			for (int index = 1; index <= ImageProperties.MaxImageCount; index++)
				ImageProperties.CancelAnyActiveDownloadTaskFor(_element, index);
		}
	}
}
