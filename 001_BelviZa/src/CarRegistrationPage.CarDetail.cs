/*
 * Prefills the car registration form from a JSON string: the parameterless constructor runs first,
 * then the JSON is deserialized into a CarDetail whose fields fill the pickers and text boxes.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    public partial class CarRegistrationPage : ContentPage
    {
        #region initialization
        public CarRegistrationPage(string cardetails) : this()
        {
            var carDetail = Newtonsoft.Json.JsonConvert.DeserializeObject<CarDetail>(cardetails);
            // Make and color are upper-cased before selection; a null make or color throws
            // NullReferenceException here.
            PickCarMake.SelectedItem = carDetail.make.ToUpper();
            CarModel.Text = carDetail.model;
            CarPlateNumber.Text = carDetail.no_plat;
            CarColor.SelectedItem = carDetail.color.ToUpper();
            CarEngineCapacity.Text = carDetail.engine_capacity;

        }

        #endregion
    }
}
