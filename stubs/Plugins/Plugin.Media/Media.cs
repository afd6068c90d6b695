// Stand-in for Plugin.Media (Xam.Plugin.Media): the camera and the gallery give the photo file the user names in the Host; none named = cancelled.
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public bool SaveToAlbum { get; set; }
        public bool? AllowCropping { get; set; }
        public bool SaveMetaData { get; set; } = true;
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        // The photo file the user takes or picks next (set by the Host); used once.
        public static string NextPhotoPath { get; set; }

        internal static MediaFile TakeNext()
        {
            var path = NextPhotoPath;
            NextPhotoPath = null;
            return string.IsNullOrEmpty(path) ? null : new MediaFile(System.IO.Path.GetFullPath(path));
        }
    }

    class MediaImplementation : IMedia
    {
        bool initialized;

        public Task<bool> Initialize()
        {
            initialized = true;
            return Task.FromResult(true);
        }

        public bool IsCameraAvailable => initialized;
        public bool IsTakePhotoSupported => initialized;
        public bool IsPickPhotoSupported => initialized;

        /// <summary>
        /// Options are ignored and no camera opens, unlike Plugin.Media; the result is the file in
        /// NextPhotoPath, or null when none is set.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(CrossMedia.TakeNext());

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(CrossMedia.TakeNext());
    }
}
