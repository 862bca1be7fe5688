// Stand-in for FFImageLoading.Forms (not served here): CachedImage is a plain Image that holds
// the caching and downsampling settings the app sets.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public TimeSpan? CacheDuration { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public double DownsampleHeight { get; set; }
        public bool DownsampleUseDipUnits { get; set; }
        public bool BitmapOptimizations { get; set; }
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }
    }
}
