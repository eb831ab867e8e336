// Stand-in for TMS FlexCel: text measuring and fonts for autofit and the PDF export, on PDFsharp.
// Every font name is drawn with the machine's Liberation Sans or DejaVu Sans (Linux) or Arial (Windows).
using FlexCel.Core;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace FlexCel.XlsAdapter
{
    internal static class TextMeasure
    {
        public const double Padding = 2.5;
        private static readonly XGraphics Measure;
        private static readonly Dictionary<(int, TFlxFontStyles), XFont> Fonts = new();

        static TextMeasure()
        {
            SystemFontResolver.Install();
            Measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
            CharWidth = Width("0", new TFlxFont());
        }

        /// <summary>Width in points of the character 0 in the default font: one unit of column width.</summary>
        public static double CharWidth { get; }

        public static XFont Font(TFlxFont font)
        {
            lock (Fonts)
            {
                var key = (font.Size20, font.Style & (TFlxFontStyles.Bold | TFlxFontStyles.Italic));
                if (!Fonts.TryGetValue(key, out var f))
                {
                    var style = (font.Style.HasFlag(TFlxFontStyles.Bold) ? XFontStyleEx.Bold : 0)
                                | (font.Style.HasFlag(TFlxFontStyles.Italic) ? XFontStyleEx.Italic : 0);
                    Fonts[key] = f = new XFont(SystemFontResolver.Family, Math.Max(1, font.Size20) / 20.0, style);
                }
                return f;
            }
        }

        public static double Width(string text, TFlxFont font)
        {
            lock (Measure) return text.Length == 0 ? 0 : Measure.MeasureString(text, Font(font)).Width;
        }

        public static double LineHeight(TFlxFont font) => Font(font).GetHeight() * 1.05;

        /// <summary>Lines of the text, broken at newlines and, beyond <paramref name="width"/>, between words.</summary>
        public static List<string> Wrap(string text, TFlxFont font, double width)
        {
            var lines = new List<string>();
            foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                if (width >= double.MaxValue / 2 || Width(paragraph, font) <= width)
                {
                    lines.Add(paragraph);
                    continue;
                }
                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && Width(candidate, font) > width)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else line = candidate;
                }
                lines.Add(line);
            }
            return lines;
        }
    }

    /// <summary>Font resolver for PDFsharp: the machine's sans-serif TrueType files.</summary>
    internal sealed class SystemFontResolver : IFontResolver
    {
        public const string Family = "FlexCel Sans";
        private static readonly string[][] Files =
        {
            new[] { "/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", @"C:\Windows\Fonts\arial.ttf" },
            new[] { "/usr/share/fonts/truetype/liberation/LiberationSans-Bold.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf", @"C:\Windows\Fonts\arialbd.ttf" },
            new[] { "/usr/share/fonts/truetype/liberation/LiberationSans-Italic.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans-Oblique.ttf", @"C:\Windows\Fonts\ariali.ttf" },
            new[] { "/usr/share/fonts/truetype/liberation/LiberationSans-BoldItalic.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans-BoldOblique.ttf", @"C:\Windows\Fonts\arialbi.ttf" },
        };

        private static readonly object Gate = new();
        private static IFontResolver? previous;

        public static void Install()
        {
            lock (Gate)
            {
                if (GlobalFontSettings.FontResolver is SystemFontResolver) return;
                previous = GlobalFontSettings.FontResolver;
                try { GlobalFontSettings.FontResolver = new SystemFontResolver(); }
                catch (InvalidOperationException) { /* another resolver is already in use */ }
            }
        }

        public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic)
            => familyName == Family ? new FontResolverInfo("FlexCel#" + ((bold ? 1 : 0) | (italic ? 2 : 0)))
                : previous?.ResolveTypeface(familyName, bold, italic) ?? new FontResolverInfo("FlexCel#" + ((bold ? 1 : 0) | (italic ? 2 : 0)));

        public byte[]? GetFont(string faceName)
        {
            if (!faceName.StartsWith("FlexCel#")) return previous?.GetFont(faceName);
            var index = faceName[^1] - '0';
            var path = Files[index].Concat(Files[0]).FirstOrDefault(File.Exists)
                       ?? throw new FileNotFoundException("No TrueType font found for the sheet text (Liberation Sans, DejaVu Sans or Arial).");
            return File.ReadAllBytes(path);
        }
    }
}
