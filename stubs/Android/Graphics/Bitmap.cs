// Stand-in for Android.Graphics.Bitmap: Width, Height, Bitmap.CreateBitmap(source, x, y, w, h, matrix, filter), Compress(Jpeg, quality, stream) and Recycle() as the ListEnvioSondajes*DigitalPage views use them to rotate core photos, drawn for real with SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        public enum CompressFormat
        {
            Jpeg,
        }

        internal Bitmap(SKBitmap pixels)
        {
            Pixels = pixels ?? throw new ArgumentNullException(nameof(pixels));
        }

        internal SKBitmap Pixels { get; }

        public int Width => Pixels.Width;

        public int Height => Pixels.Height;

        /// <summary>
        /// A new bitmap holding the area (x, y, width, height) of <paramref name="source"/> transformed
        /// by <paramref name="m"/>. The result is just large enough for the transformed area, whose
        /// top-left corner lands at (0, 0); a 90° rotation swaps width and height. With
        /// <paramref name="filter"/> the pixels are sampled bilinearly, otherwise nearest-neighbour.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (width <= 0) throw new ArgumentException("width must be > 0", nameof(width));
            if (height <= 0) throw new ArgumentException("height must be > 0", nameof(height));
            if (x < 0 || y < 0) throw new ArgumentException("x and y must be >= 0");
            if (x + width > source.Width) throw new ArgumentException("x + width must be <= bitmap.width()");
            if (y + height > source.Height) throw new ArgumentException("y + height must be <= bitmap.height()");

            var transform = m?.Value ?? SKMatrix.Identity;
            var area = SKRect.Create(width, height);
            var bounds = transform.MapRect(area);
            // Rounded so that right-angle turns of whole-pixel areas give exact sizes despite float error.
            var outWidth = Math.Max(1, (int)Math.Round(bounds.Width));
            var outHeight = Math.Max(1, (int)Math.Round(bounds.Height));

            // Drawn into 32-bit colour with alpha, whatever the source's own layout (a JPEG may decode to grey).
            var info = new SKImageInfo(outWidth, outHeight, SKImageInfo.PlatformColorType, SKAlphaType.Premul, source.Pixels.ColorSpace);
            var result = new SKBitmap(info);
            using (var canvas = new SKCanvas(result))
            using (var image = SKImage.FromBitmap(source.Pixels))
            using (var paint = new SKPaint { IsAntialias = filter })
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(transform);
                var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
                canvas.DrawImage(image, SKRect.Create(x, y, width, height), area, sampling, paint);
                canvas.Flush();
            }
            return new Bitmap(result);
        }

        /// <summary>Encodes the bitmap into <paramref name="stream"/>; quality 0-100. False when it cannot be encoded.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (quality < 0 || quality > 100) throw new ArgumentException("quality must be 0..100", nameof(quality));

            SKEncodedImageFormat encoded;
            switch (format)
            {
                case CompressFormat.Jpeg: encoded = SKEncodedImageFormat.Jpeg; break;
                default: throw new ArgumentOutOfRangeException(nameof(format));
            }

            using (var data = Pixels.Encode(encoded, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        /// <summary>Frees the pixels; the bitmap is not used afterwards.</summary>
        public void Recycle() => Pixels.Dispose();
    }
}
