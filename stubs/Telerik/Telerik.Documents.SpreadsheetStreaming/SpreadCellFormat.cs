// Stand-in for Telerik Document Processing (spreadsheet), written from the app's callers, writing through ClosedXML.
using ClosedXML.Excel;

namespace Telerik.Documents.SpreadsheetStreaming
{
    /// <summary>Cell format: an unset (null) property leaves the cell's default.</summary>
    public class SpreadCellFormat
    {
        public SpreadPatternFill Fill { get; set; }

        public bool? IsBold { get; set; }

        public double? FontSize { get; set; }

        public SpreadThemableFontFamily FontFamily { get; set; }

        public SpreadThemableColor ForeColor { get; set; }

        public SpreadHorizontalAlignment? HorizontalAlignment { get; set; }
    }

    public enum SpreadHorizontalAlignment
    {
        Center,
        Right,
    }

    /// <summary>A solid background fill.</summary>
    public class SpreadPatternFill
    {
        private SpreadPatternFill(SpreadColor color)
        {
            Color = color;
        }

        internal SpreadColor Color { get; }

        public static SpreadPatternFill CreateSolidFill(SpreadColor color)
        {
            return new SpreadPatternFill(color);
        }
    }

    /// <summary>An opaque RGB color.</summary>
    public class SpreadColor
    {
        public SpreadColor(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        internal byte R { get; }

        internal byte G { get; }

        internal byte B { get; }

        internal XLColor ToXLColor()
        {
            return XLColor.FromArgb(255, R, G, B);
        }
    }

    /// <summary>A font color given as a plain RGB color.</summary>
    public class SpreadThemableColor
    {
        public SpreadThemableColor(SpreadColor color)
        {
            Color = color;
        }

        internal SpreadColor Color { get; }
    }

    /// <summary>A font given by family name.</summary>
    public class SpreadThemableFontFamily
    {
        public SpreadThemableFontFamily(string familyName)
        {
            FamilyName = familyName;
        }

        internal string FamilyName { get; }
    }
}
