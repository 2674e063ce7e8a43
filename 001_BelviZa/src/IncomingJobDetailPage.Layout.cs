/*
 * Builds the job detail page entirely in code: a back icon, a white header showing the pickup date
 * and time, then a column of icon-caption-value rows and Accept/Reject buttons, all inside a
 * padded ScrollView. Value labels bind by property path to whatever BindingContext the page
 * receives. The flight-code row, car image and both buttons are kept in fields so they can be
 * changed after the page is built.
 */
using FFImageLoading.Transformations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    public partial class IncomingJobDetailPage : ContentPage
    {
        /// <summary>
        /// Dark blue used only for the bold date and time values in the header.
        /// </summary>
        private static readonly Color HeaderValueColor = Color.FromHex("#31577D");
        /// <summary>
        /// Green shared by every row caption and by the Accept button background.
        /// </summary>
        private static readonly Color CaptionColor = Color.FromHex("#39B54A");

        /// <summary>
        /// Sets Content last, after the whole tree is assembled; the flight-code row starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Job Details";
            BackgroundImage = "BG.png";
            NavigationPage.SetHasNavigationBar(this, false);

            var backLabel = new Label
            {
                Margin = new Thickness(0, 10, 6, 8),
                FontSize = 30,
                TextColor = Color.White,
                Text = "\uE945",
                Style = (Style)Application.Current.Resources["FontIconFill"],
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += btnGoBack;
            backLabel.GestureRecognizers.Add(backTap);

            var pickupDateStack = new StackLayout
            {
                Spacing = -3,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    CreateHeaderCaption("Pickup Date"),
                    CreateHeaderValue("{0:dd MMM yy}")
                }
            };

            var pickupTimeStack = new StackLayout
            {
                Spacing = -3,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    CreateHeaderCaption("Pickup Time"),
                    CreateHeaderValue(@"{0:HH\:mm}")
                }
            };

            var headerGrid = new Grid { BackgroundColor = Color.White };
            headerGrid.Children.Add(new StackLayout
            {
                Margin = new Thickness(6),
                Spacing = 65,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = { pickupDateStack, pickupTimeStack }
            });

            var fromValue = CreateValue("PickupLocation.LocationName", LayoutOptions.Start);
            fromValue.WidthRequest = 300;
            var fromRow = CreateDetailRow("\uEA48", 20, CreateCaption("From"), fromValue, true);
            fromRow.VerticalOptions = LayoutOptions.Start;

            var toValue = CreateValue("DropoffLocation.LocationName", LayoutOptions.End);
            toValue.WidthRequest = 300;
            var toRow = CreateDetailRow("\uE96E", 18, CreateCaption("To"), toValue);

            var fareCaption = CreateCaption("Fare (RM)");
            fareCaption.HorizontalOptions = LayoutOptions.Fill;
            var fareRow = CreateDetailRow("\uE9A7", 22, fareCaption, CreateValue("Fare", LayoutOptions.End));

            var paymentRow = CreateDetailRow("\uE95C", 20, CreateCaption("Payment"), CreateValue("PaymentType", LayoutOptions.End));
            paymentRow.HorizontalOptions = LayoutOptions.EndAndExpand;

            var farePaymentStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { fareRow, paymentRow }
            };

            var passengerRow = CreateDetailRow("\uEA4D", 20, CreateCaption("Passenger"), CreateValue("PassengerName", LayoutOptions.End));
            var driverRow = CreateDetailRow("\uE8FF", 20, CreateCaption("Driver"), CreateValue("ActualDriverName", LayoutOptions.End));
            var plateRow = CreateDetailRow("\uE8FF", 20, CreateCaption("License Plate No."), CreateValue("LicensePlateNo", LayoutOptions.End));

            var remarkValue = CreateValue("NoteToDriver", LayoutOptions.End);
            remarkValue.WidthRequest = 300;
            var remarkRow = CreateDetailRow("\uEA47", 20, CreateCaption("Remark"), remarkValue);

            var bookingRow = CreateDetailRow("\uEA49", 20, CreateCaption("Booking ID"), CreateValue("BookingReferenceNo", LayoutOptions.End));

            lblFlightCode = CreateValue("FlightNumber", LayoutOptions.End);
            StackFlightCode = CreateDetailRow("\uE8FE", 20, CreateCaption("Flight Code"), lblFlightCode);
            StackFlightCode.IsVisible = false;

            var commissionRow = CreateDetailRow("\uE9A7", 20, CreateCaption("Commission"), CreateValue("DefaultDriverComission", LayoutOptions.End));

            CarTypeImageForBooking = new Image { Margin = new Thickness(10) };
            var imageGrid = new Grid();
            imageGrid.Children.Add(CarTypeImageForBooking);

            BtnConfirm = new Button
            {
                WidthRequest = 170,
                BackgroundColor = CaptionColor,
                Text = "Accept",
                TextColor = Color.White,
                FontSize = 15
            };
            BtnConfirm.Clicked += BtnConfirm_Clicked;

            BtnBookingCancel = new Button
            {
                WidthRequest = 170,
                BackgroundColor = Color.Red,
                Text = "Reject",
                TextColor = Color.White,
                FontSize = 15
            };
            BtnBookingCancel.Clicked += CancelBooking;

            var buttonStack = new StackLayout
            {
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { BtnConfirm, BtnBookingCancel }
            };

            var mainStack = new StackLayout
            {
                Spacing = -1,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    backLabel,
                    headerGrid,
                    fromRow,
                    toRow,
                    farePaymentStack,
                    passengerRow,
                    driverRow,
                    plateRow,
                    remarkRow,
                    bookingRow,
                    StackFlightCode,
                    commissionRow,
                    imageGrid,
                    buttonStack
                }
            };

            Content = new ScrollView
            {
                BackgroundColor = Color.Transparent,
                Padding = (Thickness)Application.Current.Resources["MainWrapperPadding"],
                Content = mainStack
            };
        }

        private static Label CreateHeaderCaption(string text)
        {
            return new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = text,
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 17
            };
        }

        /// <summary>
        /// Both header values bind to BookingDateTime, and only the format differs. "{0:dd MMM yy}"
        /// shows a date such as "05 Mar 24". In @"{0:HH\:mm}" the backslash escapes the colon,
        /// giving 24-hour time such as "14:30".
        /// </summary>
        private static Label CreateHeaderValue(string stringFormat)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Bold,
                TextColor = HeaderValueColor,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 21
            };
            label.SetBinding(Label.TextProperty, new Binding("BookingDateTime", stringFormat: stringFormat));
            return label;
        }

        private static Label CreateCaption(string text)
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = text,
                TextColor = CaptionColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 16
            };
        }

        private static Label CreateValue(string path, LayoutOptions verticalOptions)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.White,
                VerticalOptions = verticalOptions,
                FontSize = 17
            };
            // The path is resolved against the inherited BindingContext.
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        private static StackLayout CreateDetailRow(string icon, double iconSize, Label captionLabel, Label valueLabel, bool centerText = false)
        {
            var iconLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                Text = icon,
                TextColor = Color.White,
                Style = (Style)Application.Current.Resources["FontIcon"],
                FontSize = iconSize
            };

            var textStack = new StackLayout
            {
                Spacing = -2,
                Orientation = StackOrientation.Vertical,
                Children = { captionLabel, valueLabel }
            };
            // Only the From row passes true, centring its text block beside the icon.
            if (centerText)
            {
                textStack.VerticalOptions = LayoutOptions.Center;
            }

            return new StackLayout
            {
                Margin = new Thickness(10),
                Orientation = StackOrientation.Horizontal,
                Children = { iconLabel, textStack }
            };
        }
    }
}
