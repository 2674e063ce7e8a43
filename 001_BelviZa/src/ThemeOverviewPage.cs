/*
 * Supplies two item templates for a page. Each builds a Checkbox whose content is a Label bound to
 * the item itself. The first starts unchecked; the second starts checked.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThemeOverviewPage : ContentPage
    {
        DataTemplate UncheckedItemTemplate { get; } = new DataTemplate(() =>
        {
            var label = new Label { Margin = new Thickness(8, 0) };
            label.SetBinding(Label.TextProperty, ".");

            return new Checkbox
            {
                IsChecked = false,
                Content = label
            };
        });

        /// <summary>
        /// InputTransparent makes taps pass through to the views beneath, so the user can't toggle
        /// this checked box.
        /// </summary>
        DataTemplate CheckedItemTemplate { get; } = new DataTemplate(() =>
        {
            var label = new Label { Margin = new Thickness(8, 0) };
            label.SetBinding(Label.TextProperty, ".");

            return new Checkbox
            {
                IsChecked = true,
                InputTransparent = true,
                Content = label
            };
        });
    }
}
