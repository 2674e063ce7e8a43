// Stand-in for the Plugin.Media package; camera and gallery return the file that the device was given (`photo <file>`).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        MaxWidthHeight
    }

    public enum CameraDevice
    {
        Rear
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int CompressionQuality { get; set; }

        public int MaxWidthHeight { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string Directory { get; set; }

        public bool SaveToAlbum { get; set; }

        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            this.streamGetter = streamGetter;
        }

        readonly Func<Stream> streamGetter;

        public string Path { get; }

        public Stream GetStream() => streamGetter();
    }

    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public class MediaImplementation : IMedia
    {
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Pick("gallery"));

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Pick("camera"));

        /// <summary>
        /// Camera and gallery both return the same given file untouched, ignoring the options,
        /// where the package resizes, compresses and stores the photo as they ask.
        /// </summary>
        static MediaFile Pick(string source)
        {
            var path = Hardware.Photo;
            Hardware.Screen(source + ": " + (path ?? "cancelled"));
            return path == null ? null : new MediaFile(path, () => File.OpenRead(path));
        }
    }

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }
}
