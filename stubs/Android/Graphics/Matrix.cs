// Stand-in for Android.Graphics.Matrix: the new Matrix() + PostRotate(degrees) that the ListEnvioSondajes*DigitalPage views use to turn core photos, kept as a SkiaSharp matrix.
using SkiaSharp;

namespace Android.Graphics
{
    public class Matrix
    {
        /// <summary>A new matrix is the identity.</summary>
        public Matrix()
        {
            Value = SKMatrix.Identity;
        }

        internal SKMatrix Value { get; private set; }

        /// <summary>
        /// Adds a rotation by <paramref name="degrees"/> about the origin after the current transform.
        /// Positive degrees turn clockwise on screen (y grows downwards).
        /// </summary>
        public void PostRotate(float degrees)
        {
            Value = SKMatrix.Concat(SKMatrix.CreateRotationDegrees(degrees), Value);
        }
    }
}
