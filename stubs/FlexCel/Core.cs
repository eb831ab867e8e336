// Stand-in for TMS FlexCel (FlexCel.Core): the format and print-setting types of a workbook,
// with the members the callers use. Units as in Excel: row heights in twips (1/20 pt),
// column widths in 1/256 of a character, font sizes in twips (Size20), margins in inches.
namespace FlexCel.Core
{
    public enum TExcelFileFormat { v2019, v2021 }
    public enum TFileFormats { Xlsx }
    public enum TPaperSize { A4 = 9 }
    public enum THFlxAlignment { general, left, center, right }
    public enum TVFlxAlignment { top, center, bottom }
    [Flags] public enum TFlxFontStyles { None = 0, Bold = 1, Italic = 2 }
    public enum TFlxBorderStyle { None, Thin, Hair, Double }
    public enum TFlxPatternStyle { None, Solid }
    public enum THeaderAndFooterKind { Default, FirstPage }
    public enum THeaderAndFooterPos { HeaderLeft, HeaderCenter, HeaderRight, FooterLeft, FooterCenter, FooterRight }
    public enum TXlsImgType { Jpeg, Png }
    public enum InternalNameRange { Print_Area, Print_Titles }

    /// <summary>A colour; <see cref="Automatic"/> is the default (black text, no fill).</summary>
    public readonly record struct TExcelColor(bool IsAutomatic, byte R, byte G, byte B)
    {
        public static TExcelColor Automatic => new(true, 0, 0, 0);
        public static TExcelColor FromArgb(int r, int g, int b) => new(false, (byte)r, (byte)g, (byte)b);
    }

    public sealed class TFlxFont
    {
        public string Name { get; set; } = "Calibri";
        public int Size20 { get; set; } = 220;
        public TFlxFontStyles Style { get; set; }
        public TExcelColor Color { get; set; } = TExcelColor.Automatic;
        internal TFlxFont Clone() => (TFlxFont)MemberwiseClone();
    }

    public sealed class TFlxOneBorder
    {
        public TFlxOneBorder() : this(TFlxBorderStyle.None, TExcelColor.Automatic) { }
        public TFlxOneBorder(TFlxBorderStyle style, TExcelColor color) { Style = style; Color = color; }
        public TFlxBorderStyle Style { get; set; }
        public TExcelColor Color { get; set; }
    }

    public sealed class TFlxBorders
    {
        public TFlxOneBorder Left { get; set; } = new();
        public TFlxOneBorder Right { get; set; } = new();
        public TFlxOneBorder Top { get; set; } = new();
        public TFlxOneBorder Bottom { get; set; } = new();

        public void SetAllBorders(TFlxBorderStyle style, TExcelColor color)
        {
            Left = new(style, color); Right = new(style, color); Top = new(style, color); Bottom = new(style, color);
        }

        internal TFlxBorders Clone() => new()
        {
            Left = new(Left.Style, Left.Color), Right = new(Right.Style, Right.Color),
            Top = new(Top.Style, Top.Color), Bottom = new(Bottom.Style, Bottom.Color),
        };
    }

    public sealed class TFlxFillPattern
    {
        public TFlxPatternStyle Pattern { get; set; }
        public TExcelColor FgColor { get; set; } = TExcelColor.Automatic;
        public TExcelColor BgColor { get; set; } = TExcelColor.Automatic;
        internal TFlxFillPattern Clone() => (TFlxFillPattern)MemberwiseClone();
    }

    /// <summary>A cell format. Formats are stored by value: the workbook keeps a copy on AddFormat.</summary>
    public sealed class TFlxFormat
    {
        public TFlxFont Font { get; set; } = new();
        public TFlxBorders Borders { get; set; } = new();
        public TFlxFillPattern FillPattern { get; set; } = new();
        public THFlxAlignment HAlignment { get; set; }
        public TVFlxAlignment VAlignment { get; set; } = TVFlxAlignment.bottom;
        public bool WrapText { get; set; }
        /// <summary>Number format (Excel syntax), empty for General.</summary>
        public string Format { get; set; } = string.Empty;
        public byte Indent { get; set; }

        public TFlxFormat Clone() => new()
        {
            Font = Font.Clone(), Borders = Borders.Clone(), FillPattern = FillPattern.Clone(),
            HAlignment = HAlignment, VAlignment = VAlignment, WrapText = WrapText, Format = Format, Indent = Indent,
        };
    }

    public sealed class TXlsMargins
    {
        public double Left { get; set; } = 0.7;
        public double Right { get; set; } = 0.7;
        public double Top { get; set; } = 0.75;
        public double Bottom { get; set; } = 0.75;
        public double Header { get; set; } = 0.3;
        public double Footer { get; set; } = 0.3;
        internal TXlsMargins Clone() => (TXlsMargins)MemberwiseClone();
    }

    public sealed class THeaderAndFooter
    {
        public bool DiffFirstPage { get; set; }
        public string DefaultHeader { get; set; } = string.Empty;
        public string DefaultFooter { get; set; } = string.Empty;
        public string FirstHeader { get; set; } = string.Empty;
        public string FirstFooter { get; set; } = string.Empty;
        internal THeaderAndFooter Clone() => (THeaderAndFooter)MemberwiseClone();
    }

    public sealed class THeaderOrFooterAnchor
    {
        /// <summary>Width and height of the image in points (as written by the callers).</summary>
        public THeaderOrFooterAnchor(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public sealed class THeaderOrFooterImageProperties
    {
        public bool LockAspectRatio { get; set; }
        public bool PreferRelativeSize { get; set; }
        public THeaderOrFooterAnchor? Anchor { get; set; }
    }

    /// <summary>A defined name; the print area and print titles are internal names.</summary>
    public sealed class TXlsNamedRange
    {
        public TXlsNamedRange(string name, int nameSheetIndex, int options, string rangeFormula)
        {
            Name = name;
            NameSheetIndex = nameSheetIndex;
            Options = options;
            RangeFormula = rangeFormula;
        }

        public string Name { get; }
        public int NameSheetIndex { get; }
        public int Options { get; }
        public string RangeFormula { get; }

        public static string GetInternalName(InternalNameRange range) => range.ToString();
    }
}
