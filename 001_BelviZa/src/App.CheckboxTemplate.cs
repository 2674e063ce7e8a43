/*
 * Builds, in code, the visual tree of a checkbox control template: a grid with two auto-sized
 * columns. Column 0 holds two overlapping parts, an empty round box named "Unchecked" and a filled
 * round dot with an icon named "Checked". Column 1 holds a ContentPresenter. Colours and icon size
 * come from the templated control through TemplateBinding. Nothing here hides either part.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    public partial class App : Application
    {
        /// <summary>
        /// The look of the grial Checkbox that App.xaml's implicit style gives every checkbox.
        /// </summary>
        public static ControlTemplate CheckboxTemplate { get; } = new ControlTemplate(CreateCheckTemplateContent);

        /// <summary>
        /// Factory passed to the ControlTemplate, which calls it each time the template is applied,
        /// so each checkbox gets its own fresh set of elements and its own name scope.
        /// </summary>
        private static object CreateCheckTemplateContent()
        {
            var root = new Grid();
            // Attaching a name scope to the root keeps the names registered below inside this one
            // template instance, so two checkboxes on one page do not clash over "Unchecked" and
            // "Checked".
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(root, nameScope);

            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Unchecked state: an empty round box
            var uncheckedGrid = new Grid();
            nameScope.RegisterName("Unchecked", uncheckedGrid);
            // A freshly created Grid has no StyleId, so this sets it to the registered name; an
            // existing value would be kept.
            if (uncheckedGrid.StyleId == null)
            {
                uncheckedGrid.StyleId = "Unchecked";
            }
            Grid.SetColumn(uncheckedGrid, 0);

            // A CornerRadius of 13, half the 26-unit side, makes this square frame draw as a
            // circle.
            var uncheckedFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 13f,
                WidthRequest = 26,
                HeightRequest = 26,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HasShadow = false
            };
            uncheckedFrame.SetBinding(VisualElement.BackgroundColorProperty, new TemplateBinding("UncheckedBackgroundColor"));
            uncheckedFrame.SetBinding(Frame.OutlineColorProperty, new TemplateBinding("UncheckedBorderColor"));
            uncheckedGrid.Children.Add(uncheckedFrame);
            root.Children.Add(uncheckedGrid);

            // Checked state: a filled dot with an icon on top
            var checkedGrid = new Grid();
            nameScope.RegisterName("Checked", checkedGrid);
            if (checkedGrid.StyleId == null)
            {
                checkedGrid.StyleId = "Checked";
            }
            Grid.SetColumn(checkedGrid, 0);

            var checkedOuterFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 13f,
                WidthRequest = 26,
                HeightRequest = 26,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HasShadow = false,
                BackgroundColor = Color.Transparent
            };
            checkedOuterFrame.SetBinding(Frame.OutlineColorProperty, new TemplateBinding("CheckedBorderColor"));

            // Also a circle, since 10 is half of 20. The 3-unit margin on each side gives 20 + 3 +
            // 3 = 26, so the dot sits centred inside the outer ring.
            var checkedInnerFrame = new Frame
            {
                Margin = new Thickness(3),
                CornerRadius = 10f,
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HasShadow = false
            };
            checkedInnerFrame.SetBinding(VisualElement.BackgroundColorProperty, new TemplateBinding("CheckedBackgroundColor"));
            // A transparent outline leaves the outer frame's border as the only visible ring in
            // the checked state.
            checkedInnerFrame.OutlineColor = Color.Transparent;
            checkedOuterFrame.Content = checkedInnerFrame;
            checkedGrid.Children.Add(checkedOuterFrame);

            var iconLabel = new Label();
            // A dynamic resource means the icon's style follows any later change to the
            // "FontIconFill" resource.
            iconLabel.SetDynamicResource(VisualElement.StyleProperty, "FontIconFill");
            iconLabel.Text = "\uE93A";
            iconLabel.SetBinding(Label.TextColorProperty, new TemplateBinding("IconColor"));
            iconLabel.SetBinding(Label.FontSizeProperty, new TemplateBinding("IconFontSize"));
            iconLabel.HorizontalOptions = LayoutOptions.Center;
            iconLabel.VerticalOptions = LayoutOptions.Center;
            checkedGrid.Children.Add(iconLabel);
            root.Children.Add(checkedGrid);

            // Shows the checkbox's own content, such as a caption, in column 1 beside the box.
            var presenter = new ContentPresenter();
            Grid.SetColumn(presenter, 1);
            presenter.VerticalOptions = LayoutOptions.Center;
            root.Children.Add(presenter);

            return root;
        }
    }
}
