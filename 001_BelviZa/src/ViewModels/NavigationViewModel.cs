using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BelviZa
{
    /// <summary>
    /// The items of a navigation list page, read from the embedded Data/Navigation.json under the
    /// page's file name (e.g. "NavigationListWithIconsPage.xaml"). Selecting an item opens its
    /// page modally, the photo picker as a popup.
    /// </summary>
    public class NavigationViewModel : INotifyPropertyChanged
    {
        readonly INavigation _navigation;
        NavigationItemData _selectedItem;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Opens pages through the main page's navigation.
        /// </summary>
        public NavigationViewModel(string pageName)
            : this(pageName, null)
        {
        }

        public NavigationViewModel(string pageName, INavigation navigation)
        {
            _navigation = navigation;
            using (var stream = typeof(NavigationViewModel).Assembly.GetManifestResourceStream("BelviZa.Data.Navigation.json"))
            using (var reader = new StreamReader(stream))
            {
                var lists = JsonConvert.DeserializeObject<Dictionary<string, List<NavigationItemData>>>(reader.ReadToEnd());
                // A page name with no entry gets an empty list.
                Items = lists.TryGetValue(pageName, out var items) ? items : new List<NavigationItemData>();
            }
        }

        public List<NavigationItemData> Items { get; }

        public NavigationItemData SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedItem)));
                if (value != null)
                    Open(value);
            }
        }

        async void Open(NavigationItemData item)
        {
            // Page names the class in this assembly's BelviZa namespace; it needs a parameterless
            // constructor, except the photo picker: a popup whose constructor takes the chosen
            // option by ref.
            var type = typeof(NavigationViewModel).Assembly.GetType("BelviZa." + item.Page, true);
            if (type == typeof(PhotoPicker))
            {
                string chooseOption = null;
                await PopupNavigation.Instance.PushAsync(new PhotoPicker(ref chooseOption));
            }
            else
                await (_navigation ?? Application.Current.MainPage.Navigation).PushModalAsync((Page)Activator.CreateInstance(type));
            // Cleared so that the same row can be chosen again after coming back.
            SelectedItem = null;
        }
    }
}
