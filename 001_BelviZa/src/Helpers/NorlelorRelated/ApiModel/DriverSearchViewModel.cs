/*
 * Bindable item for a Xamarin.Forms list of drivers or friends. Each settable property stores a
 * new value only when it differs from the current one, then raises PropertyChanged through
 * OnPropertyChanged so bound views refresh. Selected wraps the public IsChecked field and also
 * announces "CheckBoxSelectFreinds". ProfilePhotoFile holds raw image bytes, and setting it also
 * announces ProfileImage, whose getter builds an ImageSource over those bytes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using System.IO;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class DriverSearchViewModel : INotifyPropertyChanged
    {
        // These fields hold the values for the public properties.

        public bool IsChecked;


        private byte[] _profileFile;
        private bool _IsProfilePhotoExist;
        /// <summary>
        /// Only holds whatever ProfileImage built last; it is replaced on every read and never read
        /// back.
        /// </summary>
        private ImageSource _source;

        public int DriverID
        {
            get { return _driverId; }
            set
            {
                if(_driverId != value)
                {
                    _driverId = value;
                    OnPropertyChanged();
                }
            }
        }

        public int FriendID
        {
            get { return _friendId; }
            set
            {
                if (_friendId != value)
                {
                    _friendId = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FriendSubscriptionId
        {
            get { return _friendSubscriptionId; }
            set
            {
                if (_friendSubscriptionId != value)
                {
                    _friendSubscriptionId = value;
                    OnPropertyChanged();
                }
            }
        }

        public string DriverName
        {
            get { return _driverName; }
            set
            {
                if (_driverName != value)
                {
                    _driverName = value;
                    OnPropertyChanged();
                }
            }
        }

        public string FriendName
        {
            get { return _friendName; }
            set
            {
                if (_friendName != value)
                {
                    _friendName = value;
                    OnPropertyChanged();
                }
            }
        }

        public string CarType
        {
            get { return _carType; }
            set
            {
                if (_carType != value)
                {
                    _carType = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ProfileImageUrl
        {
            get { return _profileImageUrl; }
            set
            {
                if (_profileImageUrl != value)
                {
                    _profileImageUrl = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool Selected
        {
            get => IsChecked;
            set
            {
                // The equality guard keeps a binding that writes the same value back from raising
                // PropertyChanged again and looping.
                if(IsChecked != value)
                {
                    IsChecked = value;
                    OnPropertyChanged();
                    // The literal name must match exactly what a binding listens for; renaming
                    // either side stops that notification without any error.
                    OnPropertyChanged("CheckBoxSelectFreinds");
                }
                
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        int _driverId;
        int _friendId;
        string _friendSubscriptionId;
        string _driverName;
        string _friendName;
        string _carType;
        string _profileImageUrl;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional call makes raising harmless when no view has subscribed yet.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Email
        {
            get { return _email; }
            set { 
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged();
                }
            }
               
            
        }

        public string PhoneNo_1
        {
            get { return _phoneNo1; }
            set { 
                if(_phoneNo1 != value)
                {
                    _phoneNo1 = value;
                    OnPropertyChanged();
                }
                  
            }
        }

        public decimal? Rating
        {
            get { return _rating; }
            // Nullable.Equals treats two nulls as equal and null as different from 0, so going
            // from null to 0 still notifies.
            set { if (System.Nullable.Equals(_rating, value))
                { return; }
                _rating = value; OnPropertyChanged(); }
        }

        public byte[] ProfilePhotoFile
        {
            get { return _profileFile; }
            set
            {
                // On arrays Equals compares references, so a new array with identical bytes still
                // notifies, while editing the current array in place and assigning it again does
                // not.
                if (Equals(_profileFile, value))
                    return;
                _profileFile = value;
                // ProfileImage has no setter and is computed from these bytes, so its change must
                // be announced here or the displayed photo would stay stale.
                OnPropertyChanged("ProfileImage");
                OnPropertyChanged("ProfilePhotoFile");
            }
        }

        /// <summary>
        /// Set on its own and not derived from ProfilePhotoFile, so the two can disagree unless
        /// callers keep them in step.
        /// </summary>
        public bool IsProfilePhotoExist
        {
            get { return _IsProfilePhotoExist; }
            set
            {
                if (_IsProfilePhotoExist == value)
                    return;
                _IsProfilePhotoExist = value;
                OnPropertyChanged();
            }
        }
        private string _email;
        private string _phoneNo1;
        private decimal? _rating;
        public ImageSource ProfileImage
        {
            get
            {
                // Returning null leaves a bound Image empty rather than failing on missing bytes.
                if (ProfilePhotoFile == null)
                {
                    return null;
                }
                // The factory reads ProfilePhotoFile each time the stream is opened, so it sees
                // the array current then, not at this call; each read also builds a new
                // ImageSource.
                _source = ImageSource.FromStream(() => new MemoryStream(ProfilePhotoFile));

                return _source;
            }
        }

        public DriverSearchViewModel()
        {
            _email = string.Empty;
            _phoneNo1 = string.Empty;
            // Rating starts at 0 rather than null, so an untouched item reports a zero rating
            // instead of none.
            _rating = 0;
        }

     
    }
}
