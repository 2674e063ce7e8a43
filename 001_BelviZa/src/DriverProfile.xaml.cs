/*
 * Shows a driver's profile page: the constructor loads the profile through DriverHelper, binds it,
 * then fetches the first car's image and the driver's profile photo. The MyPhoto picker drives
 * photo changes: GetImageAsync fills profileImgViewModel from the gallery or camera, the handler
 * uploads it, then reloads the displayed photo. driverProfileViewModelData and CarImageSelected
 * are shared with the tap and button handlers, which read whatever the load has set so far.
 */
using BelviZa.Helpers;
using System;
using System.Threading.Tasks;
using UXDivers.Grial;
using Xamarin.Essentials;
using BelviZa.Helpers.NorlelorRelated;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.IO;

namespace BelviZa
{
    public partial class DriverProfile : ContentPage
    {
        DriverHelper driverHelper;
        FileUploadViewModel profileImgViewModel;
        byte[] CarImageSelected;

        DriverProfileViewModel driverProfileViewModelData;
        public DriverProfile()
        {
			InitializeComponent();
            driverHelper = new DriverHelper();
            profileImgViewModel = new FileUploadViewModel();
			GetDriverDataAsync();
        }
        private async void GetDriverDataAsync()
		{
            // Runs from the constructor without being awaited, so the page appears before this
            // data arrives.
            driverProfileViewModelData = await driverHelper.GetDriverProfile();

			// An empty name stops everything here: no binding context is set and neither image is
			// fetched.
			if (string.IsNullOrEmpty(driverProfileViewModelData.Name))
			{
				await DisplayAlert("ERROR!", "No Driver Data Found! Please Login Again.", "Thanks!");
				return;
			}
            BindingContext = driverProfileViewModelData;

			// The car image is fetched only when the profile lists at least one car.
			if (driverProfileViewModelData.CarsList.Count > 0)
			{
                await GetCarImage( driverProfileViewModelData);
			}
            await GetMyProfilePicture();
		
        }

        private async Task GetCarImage(DriverProfileViewModel driverProfile)
		{
            var imageByteArray = await driverHelper.GetFirstCarImg(driverProfile.CarsList);

            if (imageByteArray != null)
            {
                CarImageSelected = imageByteArray;
                // The lambda opens a new MemoryStream over the same bytes each time the source is
                // read, so the image can be reloaded.
                DefaultCarImg.Source =ImageSource.FromStream(() => new MemoryStream(imageByteArray));
            }
        }

        async void BtnVehicleDetails(System.Object sender, System.EventArgs e)
        {
            // Returns while the profile is not yet loaded or when it has no cars; otherwise the
            // detail page is bound to the first car.
            if (driverProfileViewModelData?.CarsList == null || driverProfileViewModelData.CarsList.Count == 0)
                return;

           await Navigation.PushModalAsync(new MyCarDetailPage( driverProfileViewModelData,driverProfileViewModelData.CarsList){ BindingContext= driverProfileViewModelData.CarsList[0]});
           

        }

        async void btnGoBack(System.Object sender, System.EventArgs e)
        {
			await Navigation.PopModalAsync();
		}

		async void MyPhoto_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index -1 means nothing is chosen, which is also the state set after each pick.
			if (MyPhoto.SelectedIndex != -1 && !string.IsNullOrEmpty(MyPhoto.SelectedItem.ToString()))
            {
                profileImgViewModel.UploadedFile = null;
                await GetImageAsync(MyPhoto.SelectedItem.ToString(), "profile");

				// GetImageAsync returns nothing, so success is read from the model, which is
				// emptied above and filled only by a completed pick.
				if (profileImgViewModel.UploadedFile == null)
				{
					await DisplayAlert("Warning!", "Please pick/take a Photo.", "OK");
					return;
				}

				bool isUploaded = await driverHelper.SaveProfilePhotoAsync(profileImgViewModel);
				if (isUploaded == true)
				{
					await DisplayAlert("Great!", "Your Profile picture is saved!", "OK");
                    await GetMyProfilePicture();
				}
				else
				{
					await DisplayAlert("ERROR!", "Profile Picture Uploading Failed! Please Contact Admin!", "OK");
				}
			}
			else { MyPhoto.SelectedIndex = -1; return; }



			// Clears the selection so the same option fires the handler again on the next pick.
			MyPhoto.SelectedIndex = -1;

		}

        private async Task GetMyProfilePicture()
        {
            var imageByteArray = await driverHelper.GetMyPhoto("ProfilePhoto");

            if (imageByteArray != null)
            {
                MyProfileImage.Source = ImageSource.FromStream(() => new MemoryStream(imageByteArray));
            }
        }

        private async Task GetImageAsync(string selection, string photoCategory)
		{

			// Options are matched in lowercase; any other text assigns nothing, so the caller
			// shows its warning.
			if (selection.ToLower() == "browse file")
			{
				if (CrossMedia.Current.IsPickPhotoSupported)
				{
					// The picked image is scaled so its larger side is at most 200 pixels, at 50
					// percent quality.
					var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
					{
						PhotoSize = PhotoSize.MaxWidthHeight,
						CompressionQuality = 50,
						MaxWidthHeight = 200
					});

					// A null photo means the pick was cancelled, which leaves UploadedFile null.
					if (photo == null)
						return;

					AssignFileToModel(photo, photoCategory);
				}

			}
			else if (selection.ToLower() == "open camera")
			{
                var photo = await driverHelper.GetPhotoDataAsync(photoCategory);

				if (photo == null)
					return;

				AssignFileToModel(photo, photoCategory);
			}
		}

		private void AssignFileToModel(MediaFile file, string photoCategory)
		{

			var category = photoCategory.ToLower();

			// Only the "profile" category stores the file; any other category leaves the model
			// unchanged.
			switch (category)
			{
                case "profile":
					profileImgViewModel.ProfilePhotoFilePath = file.Path.ToString();
					profileImgViewModel.UploadedFile = file;
					break;
			}

		}


        /// <summary>
        /// Opens the photo picker over the image; MyPhoto_SelectedIndexChanged uploads the chosen photo.
        /// </summary>
        void ProfileImageTapped(System.Object sender, System.EventArgs e)
        {
            MyPhoto.Focus();
        }

        void Handle_Tapped(System.Object sender, System.EventArgs e)
        {
        }


        async void CarImageTapped(System.Object sender, System.EventArgs e)
        {
            // Passes the bytes GetCarImage stored, which stay null if no car image was loaded.
            await Navigation.PushModalAsync(new MyCarImageViewPage(CarImageSelected));
	}

        void OnCallUser(System.Object sender, System.EventArgs e)
        {
            // Dials whatever number the bound label shows, with surrounding spaces trimmed.
            PhoneDialer.Open(lblDriverPhone1.Text.Trim());
        }
		
        
    }
}
