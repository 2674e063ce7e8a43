/*
 * Shows articles bound to an ArticlesListViewModel, pushes a modal detail page for a tapped item,
 * and pops the top modal page when going back.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Newsfeed : ContentPage
    {
        public Newsfeed()
        {
            InitializeComponent();

            BindingContext = new ArticlesListViewModel(GetType().Name + ".xaml");
        }




        async void OnItemTapped(object sender, EventArgs e)
        {
            // A selection that is not ArticleData reaches JobDetailPage as null.
            JobDetailPage page = new JobDetailPage(((ListView)sender).SelectedItem as ArticleData);
            await Navigation.PushModalAsync(page);
        }

        async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
