// Stand-in for Patagames Pdfium.Net SDK: enumerations the callers use (values as PDFium's).
namespace Patagames.Pdf.Enums
{
    public enum PageRotate { Normal = 0, Rotate90 = 1, Rotate180 = 2, Rotate270 = 3 }

    [Flags]
    public enum RenderFlags { None = 0, FPDF_ANNOT = 0x01, FPDF_LCD_TEXT = 0x02, FPDF_GRAYSCALE = 0x08, FPDF_PRINTING = 0x800 }

    [Flags]
    public enum SaveFlags { None = 0, Incremental = 1, NoIncremental = 2, RemoveSecurity = 3 }
}

namespace Patagames.Pdf
{
    /// <summary>A colour as PDFium takes it (ARGB).</summary>
    public readonly struct FS_COLOR
    {
        public FS_COLOR(int a, int r, int g, int b) { A = a; R = r; G = g; B = b; }
        public int A { get; }
        public int R { get; }
        public int G { get; }
        public int B { get; }
        public static FS_COLOR White => new(255, 255, 255, 255);
        public static FS_COLOR Black => new(255, 0, 0, 0);
    }
}

namespace Patagames.Pdf.Net.Exceptions
{
    /// <summary>The document is protected by a password that was not given.</summary>
    public class InvalidPasswordException : Exception
    {
        public InvalidPasswordException(string message, Exception? inner = null) : base(message, inner) { }
    }
}
