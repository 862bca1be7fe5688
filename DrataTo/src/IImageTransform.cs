/*
 * Declares contracts for resizing JPEG media files to bytes, reading their dimensions and checking
 * device theme support.
 */
using Plugin.Media.Abstractions;

namespace DrataTo
{
    public interface IImageTransform
    {
        byte[] ResizeJpeg(MediaFile file, int width, int height);
        Dimensions GetJpegDimenstion(MediaFile file);
    }

    public interface IDeviceNative
    {
        bool IsGovThemeSupported();
    }
}
