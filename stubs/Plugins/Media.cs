// Stand-in for Xam.Plugin.Media (not served here): the camera takes the picture file that the
// person names; with none named the shot is cancelled.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small, Medium, Large, Full
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        bool disposed;

        /// <summary>Like the device's media file, it gives no stream once disposed.</summary>
        public Stream GetStream() => disposed ? throw new ObjectDisposedException(nameof(MediaFile)) : File.OpenRead(Path);

        public void Dispose() => disposed = true;
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public class Media
    {
        public bool IsTakePhotoSupported { get; set; } = true;
        public bool IsPickPhotoSupported { get; set; } = true;

        /// <summary>The file of the next picture; taking it uses it up.</summary>
        public string NextPhoto { get; set; }

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Take());

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) => Task.FromResult(Take());

        MediaFile Take()
        {
            var path = NextPhoto;
            NextPhoto = null;
            return string.IsNullOrEmpty(path) ? null : new MediaFile(System.IO.Path.GetFullPath(path));
        }
    }

    public static class CrossMedia
    {
        public static Media Current { get; } = new Media();
    }
}
