/*
 * Holds a booked car's details and its actual driver's details, and turns raw photo bytes into
 * Xamarin.Forms image sources for display. Each image getter returns null when its byte array is
 * null. Otherwise it builds a stream-based source whose factory opens a new MemoryStream over the
 * bytes each time the image is loaded. Both getters write to the one _source field, so it holds
 * whichever image was read last.
 */
using Xamarin.Forms;
using System.IO;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class BookedCarInfoViewModel
    {
        public int BookingID { get; set; }
        public string Model { get; set; }
        public string Color { get; set; }
        public string LicensePlateNo { get; set; }
        public int? TotalSeats { get; set; }
        public int? TotalLuggageCount { get; set; }

        public string CarPhotoUrl { get; set; }
        public byte[] CarPhotoFile { get; set; }

        public ImageSource ActualDriverCarImage
        {
            get
            {
                if (CarPhotoFile == null)
                {
                    return null;
                }
                else
                {
                    // The lambda reads CarPhotoFile when the stream is opened, not when this
                    // getter runs, so it uses the array held at load time. A fresh stream per call
                    // lets the source be loaded more than once.
                    _source = ImageSource.FromStream(() => { return new MemoryStream(CarPhotoFile); });
                    return _source;
                }

            }
        }

        // Driver
        public string ActualDriverName { get; set; }
        public string ActualDriverEmail { get; set; }
        public string ActualDriverPhone { get; set; }
        public decimal ActualDriverRating { get; set; }
        public string ActualDriverProfilePhotoURL { get; set; }
        public byte[] ActualDriverProfilePhotoFile { get; set; }

        public ImageSource ActualDriverProfileImage
        {
            get
            {
                if (ActualDriverProfilePhotoFile == null)
                {
                    return null;
                }
                else
                {
                    // Same pattern as the car image. It also overwrites _source, replacing any car
                    // image stored there.
                    _source = ImageSource.FromStream(() => { return new MemoryStream(ActualDriverProfilePhotoFile); });
                    return _source;
                }
            }
        }


        /// <summary>
        /// Only the two getters write this field, and each returns it straight away.
        /// </summary>
        ImageSource _source;


    }
}
