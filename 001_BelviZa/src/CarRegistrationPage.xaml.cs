/*
 * Collects a car's details and five document photos (car, insurance, Puspakom inspection, road
 * tax, grant) and submits them through DriverHelper. Each photo picker acts as a menu: choosing
 * "browse file" or "open camera" runs GetImageAsync, which gets a MediaFile from the gallery or
 * from DriverHelper's camera call and passes it to AssignFileToModel. AssignFileToModel stores the
 * file on the one shared carRegistrationViewModel and shows its file name. The submit handler
 * checks that every photo and both pickers are filled, copies the text and date fields into that
 * same model, and calls SaveCarRegItemAsync.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Plugin.Media;
using Plugin.Media.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarRegistrationPage : ContentPage
    {
        /// <summary>
        /// Used both for camera capture in GetImageAsync and for the final save in
        /// BtnCarRegistration_Clicked.
        /// </summary>
        BelviZa.Helpers.NorlelorRelated.DriverHelper driverHelper;
        /// <summary>
        /// Created once per page and filled a piece at a time by the photo events and the submit
        /// handler, so a photo taken earlier stays attached until it is replaced by a later one of
        /// the same category.
        /// </summary>
        BelviZa.Helpers.NorlelorRelated.ApiModel.CarRegistrationViewModel carRegistrationViewModel;

        public CarRegistrationPage()
        {
            InitializeComponent();
            // Each expiry date must be at least one month after the moment the page was built;
            // dates before that cannot be picked.
            dtCarInsurannceExpiry.MinimumDate = DateTime.Now.AddMonths(1);
            dtPuspakomExpiryDate.MinimumDate = DateTime.Now.AddMonths(1);
            dtRoadTaxExpiryDate.MinimumDate = DateTime.Now.AddMonths(1);
            dtCarGrantExpiryDate.MinimumDate = DateTime.Now.AddMonths(1);
            driverHelper = new DriverHelper();

            carRegistrationViewModel = new CarRegistrationViewModel();
        }

        /// <summary>
        /// photoCategory is lowercased before matching, so "Car" and "car" both hit the first case;
        /// an unknown category stores nothing and changes no label. Each case keeps the file path
        /// and the MediaFile itself on the model, and the label shows the text after the last '/':
        /// "/storage/Pictures/img1.jpg" gives "img1.jpg", and a path with no '/' gives LastIndexOf
        /// -1, so Substring(0) shows the whole path.
        /// </summary>
        private void AssignFileToModel(MediaFile file, string photoCategory)
        {
            switch (photoCategory.ToLower())
            {
                case "car":
                    carRegistrationViewModel.CarPhotoFilePath =
                        file.Path.ToString();
                    carRegistrationViewModel.CarPhoto = file;
                    lblCarPhoto.Text =
                        file.Path.Substring(file.Path.LastIndexOf('/') + 1);
                    break;
                case "insurance":
                    carRegistrationViewModel.InsuranceImageUrl =
                        file.Path.ToString();
                    carRegistrationViewModel.InsuranceFile = file;
                    lblCarInsurancePhoto.Text =
                        file.Path.Substring(file.Path.LastIndexOf('/') + 1);
                    break;
                case "puspakom":
                    carRegistrationViewModel.PuspakomInspectionFileUrl =
                        file.Path.ToString();
                    carRegistrationViewModel.PuspakomInspectionFile = file;
                    lblPuspakomPhoto.Text =
                        file.Path.Substring(file.Path.LastIndexOf('/') + 1);
                    break;
                case "roadtax":
                    carRegistrationViewModel.RoadTaxFileUrl =
                        file.Path.ToString();
                    carRegistrationViewModel.RoadTaxFile = file;
                    lblRoadTaxPhoto.Text =
                        file.Path.Substring(file.Path.LastIndexOf('/') + 1);
                    break;

                case "cargrant":
                    carRegistrationViewModel.GrantImageUrl =
                        file.Path.ToString();
                    carRegistrationViewModel.GrantFile = file;
                    lblCarGrantPhoto.Text =
                        file.Path.Substring(file.Path.LastIndexOf('/') + 1);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The button is disabled first so a second tap cannot start another save while this one
        /// runs; every exit path below turns it back on.
        /// </summary>
        private async void BtnCarRegistration_Clicked(object sender, EventArgs e)
        {
            btnCarRegistration.IsEnabled = false;
            string sToken =
                Application.Current.Properties["Token"].ToString();

            // Checks run in a fixed order (car, insurance, grant, Puspakom, road tax, make,
            // color), and only the first missing item is reported before returning.
            if (carRegistrationViewModel.CarPhoto == null)
            {
                btnCarRegistration.IsEnabled = true;
                await DisplayAlert("Error", "Please take a Car Photo.", "OK");
                return;
            }
            if (carRegistrationViewModel.InsuranceFile == null)
            {
                btnCarRegistration.IsEnabled = true;
                await DisplayAlert("Error", "Please take a Car Insurance Photo.", "OK");
                return;
            }

            if (carRegistrationViewModel.GrantFile == null)
            {
                btnCarRegistration.IsEnabled = true;
                await DisplayAlert("Error", "Please take a Car Grant Photo.", "OK");
                return;
            }

            if (carRegistrationViewModel.PuspakomInspectionFile == null)
            {
                btnCarRegistration.IsEnabled = true;
                await DisplayAlert(
                    "Error",
                    "Please take a Puspakom Inspection File Photo.",
                    "OK");
                return;
            }

            if (carRegistrationViewModel.RoadTaxFile == null)
            {
                btnCarRegistration.IsEnabled = true;
                await DisplayAlert("Error", "Please take a Road Tax File Photo.", "OK");
                return;
            }

            // SelectedIndex -1 means nothing is chosen; focus is moved to the picker after the
            // alert is closed.
            if (PickCarMake.SelectedIndex == -1)
            {
                btnCarRegistration.IsEnabled = true;
                await DisplayAlert("Error", "Please select car brand.", "OK");
                PickCarMake.Focus();
                return;
            }

            if (CarColor.SelectedIndex == -1)
            {
                btnCarRegistration.IsEnabled = true;
                await DisplayAlert("Error", "Please select car color.", "OK");
                CarColor.Focus();
                return;
            }

            carRegistrationViewModel.CarMake = PickCarMake.SelectedItem.ToString();
            // Model, plate number and engine capacity are optional here: null or empty text
            // becomes an empty string, and any other text is trimmed.
            carRegistrationViewModel.Model = string.IsNullOrEmpty(CarModel.Text) ? string.Empty : CarModel.Text.Trim();
            carRegistrationViewModel.LicensePlateNo = string.IsNullOrEmpty(CarPlateNumber.Text) ? string.Empty : CarPlateNumber.Text.Trim();
            carRegistrationViewModel.Color = CarColor.SelectedItem.ToString();
            carRegistrationViewModel.EngineCapacity = string.IsNullOrEmpty(CarEngineCapacity.Text) ? string.Empty : CarEngineCapacity.Text.Trim();
            // Formatting the picker date as yyyy-MM-dd and parsing it back keeps only the calendar
            // day, with the time at midnight.
            carRegistrationViewModel.InsuranceExpireDate = Convert.ToDateTime(dtCarInsurannceExpiry.Date.ToString("yyyy-MM-dd"));
            carRegistrationViewModel.PuspakomInspectionExpiryDate = Convert.ToDateTime(dtPuspakomExpiryDate.Date.ToString("yyyy-MM-dd"));
            carRegistrationViewModel.GrantExpiryDate = Convert.ToDateTime(dtCarGrantExpiryDate.Date.ToString("yyyy-MM-dd"));
            carRegistrationViewModel.RoadTaxExpiryDate = Convert.ToDateTime(dtRoadTaxExpiryDate.Date.ToString("yyyy-MM-dd"));

            // The save sees every photo and field gathered above in one model.
            var result = await driverHelper.SaveCarRegItemAsync(carRegistrationViewModel, true);

            // On success the modal page is closed. On failure the page stays open with all entered
            // data, so the user can try again.
            if (result == true)
            {
                await DisplayAlert(
                    "Great!",
                    "Your Car Registration is Successfull. Please wait for Admin approval!",
                    "OK");
                await Navigation.PopModalAsync();
            }
            else
            {
                await DisplayAlert(
                    "ERROR!",
                    "Car Registration Failed! Please Contact Admin!",
                    "OK");
            }

            // This runs after either outcome, including after the page has been popped.
            btnCarRegistration.IsEnabled = true;
        }

        private async Task<string> ImgToBase64Convert(MediaFile file)
        {
            using Stream photoStream = file.GetStream();
            byte[] photoBytes = new byte[photoStream.Length];
            await photoStream.ReadAsync(photoBytes, 0, (int)photoStream.Length);
            return Convert.ToBase64String(photoBytes);
        }

        /// <summary>
        /// The selection text is lowercased and compared with the two menu entries; any other text
        /// does nothing. Browsing resizes the picked image so that its larger side is at most 350
        /// pixels, at quality 90. If picking is not supported, nothing happens.
        /// </summary>
        async Task GetImageAsync(string selection, string photoCategory)
        {
            if (selection.ToLower() == "browse file")
            {
                if (CrossMedia.Current.IsPickPhotoSupported)
                {
                    var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        CompressionQuality = 90,
                        MaxWidthHeight = 350
                    });

                    // A null file means nothing was picked, so the model and the label keep their
                    // previous values.
                    if (file == null)
                        return;

                    AssignFileToModel(file, photoCategory);
                }
            }
            else if (selection.ToLower() == "open camera")
            {
                // The camera path passes the category on to DriverHelper and then follows the same
                // null check and assignment as browsing.
                var file = await driverHelper.GetPhotoDataAsync(photoCategory);
                if (file == null)
                    return;

                AssignFileToModel(file, photoCategory);
            }


        }

        /// <summary>
        /// The picker is used as an action menu. After the image is fetched, SelectedIndex is reset
        /// to -1 so that the same option can be chosen again. That reset raises this event once
        /// more, and the -1 branch ends that second call without fetching anything.
        /// </summary>
        private async void CarPhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CarPhoto.SelectedIndex != -1)
            {
                if (!string.IsNullOrEmpty(CarPhoto.SelectedItem.ToString()))
                {
                    await GetImageAsync(CarPhoto.SelectedItem.ToString(), "car");
                }
            }
            else
            {
                CarPhoto.SelectedIndex = -1;
                return;
            }

            CarPhoto.SelectedIndex = -1;
        }

        /// <summary>
        /// Same menu pattern as the car photo. The "insurance" category must match the case string
        /// in AssignFileToModel.
        /// </summary>
        private async void insurancePhoto_SelectedIndexChanged(object sender,  EventArgs e)
        {
            if (insurancePhoto.SelectedIndex != -1)
            {
                if (!string.IsNullOrEmpty(insurancePhoto.SelectedItem.ToString()))
                {
                    await GetImageAsync(insurancePhoto.SelectedItem.ToString(), "insurance");
                }
            }
            else
            {
                insurancePhoto.SelectedIndex = -1;
                return;
            }

            insurancePhoto.SelectedIndex = -1;
        }

        /// <summary>
        /// Same pattern, with the "puspakom" category.
        /// </summary>
        private async void PuspakomPhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (PuspakomPhoto.SelectedIndex != -1)
            {
                if (!string.IsNullOrEmpty(PuspakomPhoto.SelectedItem.ToString()))
                {
                    await GetImageAsync(PuspakomPhoto.SelectedItem.ToString(), "puspakom");
                }
            }
            else
            {
                PuspakomPhoto.SelectedIndex = -1;
                return;
            }

            PuspakomPhoto.SelectedIndex = -1;
        }

        /// <summary>
        /// Same pattern, with the "roadtax" category.
        /// </summary>
        private async void RoadTaxPhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (RoadTaxPhoto.SelectedIndex != -1)
            {
                if (!string.IsNullOrEmpty(RoadTaxPhoto.SelectedItem.ToString()))
                {
                    await GetImageAsync(RoadTaxPhoto.SelectedItem.ToString(), "roadtax");
                }
            }
            else
            {
                RoadTaxPhoto.SelectedIndex = -1;
                return;
            }

            RoadTaxPhoto.SelectedIndex = -1;
        }

        /// <summary>
        /// Same pattern, with the "cargrant" category.
        /// </summary>
        private async void cargrantPhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cargrantPhoto.SelectedIndex != -1)
            {
                if (!string.IsNullOrEmpty(cargrantPhoto.SelectedItem.ToString()))
                {
                    await GetImageAsync(cargrantPhoto.SelectedItem.ToString(), "cargrant");
                }
            }
            else
            {
                cargrantPhoto.SelectedIndex = -1;
                return;
            }

            cargrantPhoto.SelectedIndex = -1;
        }

        /// <summary>
        /// Writing the uppercased text raises TextChanged again, but that call gets text that is
        /// already uppercase, so the loop stops there. The plate number and model handlers below
        /// follow the same rule.
        /// </summary>
        private void EngineCapacity_TextChanged(object sender, TextChangedEventArgs e)
        {
            CarEngineCapacity.Text = e.NewTextValue.ToUpper();
        }

        private void CarPlateNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            CarPlateNumber.Text = e.NewTextValue.ToUpper();
        }

        private void CarModel_TextChanged(object sender, TextChangedEventArgs e)
        {
            CarModel.Text = e.NewTextValue.ToUpper();
        }

        /// <summary>
        /// Pops the modal stack of the application's main page, while btnCancel pops through this
        /// page's own Navigation.
        /// </summary>
        private async void btnGoBack(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private async void btnCancel(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
