// Stand-in for Telerik Document Processing (spreadsheet), written from the app's callers, writing through ClosedXML.
namespace Telerik.Documents.Media
{
    /// <summary>An ARGB color.</summary>
    public struct Color
    {
        internal Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        internal byte A { get; }

        internal byte R { get; }

        internal byte G { get; }

        internal byte B { get; }
    }

    public static class Colors
    {
        public static Color Black => new Color(255, 0, 0, 0);
    }
}

namespace Telerik.Documents.Common.Model
{
    /// <summary>A color given directly, not through the document theme.</summary>
    public class ThemableColor
    {
        public ThemableColor(Telerik.Documents.Media.Color color)
        {
            LocalValue = color;
        }

        internal Telerik.Documents.Media.Color LocalValue { get; }
    }
}
