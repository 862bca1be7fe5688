/*
 * Reads JPEG photos chosen through the media plugin and either re-encodes them smaller or reports
 * their size. ResizeJpeg decodes the file, scales it to fit inside the requested box while keeping
 * its aspect ratio, then returns the bytes compressed as JPEG. GetJpegDimenstion decodes the file
 * only to read its width and height, freeing the bitmap at once.
 */
using Android.Graphics;
using DrataTo;
using DrataTo.Droid;
using Plugin.Media.Abstractions;
using System;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(ImageService))]

namespace DrataTo.Droid
{
    public class ImageService : IImageTransform
    {
        public ImageService() { }

        public byte[] ResizeJpeg(MediaFile file, int width, int height)
        {
            var bitmap = BitmapFactory.DecodeFile(file.Path);

            // The smaller ratio wins so both sides fit. For example, a 3000x4000 photo in an
            // 800x600 box gives min(0.267, 0.15) = 0.15, so it becomes 450x600.
            var scale = Math.Min((double)width / bitmap.Width, (double)height / bitmap.Height);

            width = (int)(scale * bitmap.Width);
            height = (int)(scale * bitmap.Height);

            var scaled = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
            // The full-size bitmap is released right after scaling, since only the scaled copy is
            // compressed; at the same size scaling returns the same bitmap, which is kept.
            if (scaled != bitmap)
                bitmap.Recycle();

            using (var ms = new MemoryStream())
            {
                // Quality 70 of 100 trades some detail for smaller output.
                scaled.Compress(Bitmap.CompressFormat.Jpeg, 70, ms);
                scaled.Recycle();

                return ms.ToArray();
            }
        }

        public Dimensions GetJpegDimenstion(MediaFile file)
        {
            Bitmap bitmap = BitmapFactory.DecodeFile(file.Path);
            int width = bitmap.Width;
            int height = bitmap.Height;
            bitmap.Recycle();

            return new Dimensions(width, height);
        }
    }
}
