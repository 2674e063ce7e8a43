// Stand-in for the Plugin.Geolocator package; positions come from the device's GPS.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public enum ActivityType
    {
        Other,
        AutomotiveNavigation
    }

    public class ListenerSettings
    {
        public bool AllowBackgroundUpdates { get; set; }

        public ActivityType ActivityType { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }

        bool IsListening { get; }

        event EventHandler<PositionEventArgs> PositionChanged;

        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);

        Task<bool> StopListeningAsync();
    }
}

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation : IGeolocator
    {
        /// <summary>
        /// Fixed at true, whereas the package reports what the device offers.
        /// </summary>
        public bool IsGeolocationAvailable => true;

        public bool IsListening { get; private set; }

        public event EventHandler<PositionEventArgs> PositionChanged;

        /// <summary>
        /// minimumTime, minimumDistance, includeHeading and listenerSettings are ignored, so each
        /// GPS move is reported; the package uses them to limit how often and how far apart updates
        /// come.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
        {
            if (!IsListening)
                Hardware.GpsMoved += OnGpsMoved;
            IsListening = true;
            // The first fix is reported as soon as listening starts.
            if (Hardware.Gps != null)
                OnGpsMoved();
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            Hardware.GpsMoved -= OnGpsMoved;
            IsListening = false;
            return Task.FromResult(true);
        }

        /// <summary>Not in the package: the app's process ends, and with it its listener.</summary>
        public void Reset()
        {
            StopListeningAsync();
            PositionChanged = null;
        }

        void OnGpsMoved() => PositionChanged?.Invoke(this, new PositionEventArgs(new Position(Hardware.Gps.Latitude, Hardware.Gps.Longitude)));
    }

    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static IGeolocator Current { get; } = new GeolocatorImplementation();
    }
}
