// Stand-in for the Xamarin.Forms.GoogleMaps package (Map, MapType), which NuGet does not serve here.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.GoogleMaps
{
    public enum MapType
    {
        Street
    }

    /// <summary>
    /// A map view with its pins and lines. Nothing is drawn here; VisibleRegion follows the moves
    /// of the camera.
    /// </summary>
    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty MyLocationEnabledProperty =
            BindableProperty.Create(nameof(MyLocationEnabled), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public MapType MapType
        {
            get { return (MapType)GetValue(MapTypeProperty); }
            set { SetValue(MapTypeProperty, value); }
        }

        /// <summary>Whether the device's location is shown with its button.</summary>
        public bool MyLocationEnabled
        {
            get { return (bool)GetValue(MyLocationEnabledProperty); }
            set { SetValue(MyLocationEnabledProperty, value); }
        }

        public bool IsShowingUser
        {
            get { return (bool)GetValue(IsShowingUserProperty); }
            set { SetValue(IsShowingUserProperty, value); }
        }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public IList<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();

        /// <summary>The region shown; null until the camera is first moved.</summary>
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            SetVisibleRegion(mapSpan);
        }

        public Task MoveCamera(CameraUpdate cameraUpdate)
        {
            // Keeps the zoom: the region spans as many degrees as before around the new centre.
            SetVisibleRegion(new MapSpan(cameraUpdate.Position,
                VisibleRegion?.LatitudeDegrees ?? 0, VisibleRegion?.LongitudeDegrees ?? 0));
            return Task.CompletedTask;
        }

        void SetVisibleRegion(MapSpan region)
        {
            VisibleRegion = region;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
