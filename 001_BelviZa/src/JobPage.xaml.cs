/*
 * Shows an article list and opens a modal detail page for whichever entry is tapped.
 */
using System;
using Xamarin.Forms;

namespace BelviZa
{
    public partial class JobPage : ContentPage
    {
        public JobPage()
        {
            InitializeComponent();
            // The view model receives "JobPage.xaml", built from this class's runtime name.
            this.BindingContext = new ArticlesListViewModel(this.GetType().Name + ".xaml");
        }

        async void OnItemTapped(object sender, EventArgs e)
        {
            // Reads the ListView's current selection as ArticleData for the detail page.
            JobDetailPage page = new JobDetailPage((sender as ListView).SelectedItem as ArticleData);

            await Navigation.PushModalAsync(page);
        }
    }
}
