// Stand-in for Android.Graphics.BitmapFactory: DecodeByteArray(data, offset, length) as the ListEnvioSondajes*DigitalPage views use it on stored photo bytes, decoded with SkiaSharp.
using System;
using SkiaSharp;

namespace Android.Graphics
{
    public static class BitmapFactory
    {
        /// <summary>The decoded image, or null when the bytes are not an image SkiaSharp can read.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (offset < 0 || length < 0 || offset + length > data.Length)
                throw new ArgumentOutOfRangeException(nameof(length));
            if (length == 0)
                return null;

            using (var bytes = SKData.CreateCopy(new ReadOnlySpan<byte>(data, offset, length)))
            {
                var pixels = SKBitmap.Decode(bytes);
                return pixels == null ? null : new Bitmap(pixels);
            }
        }
    }
}
