using System.IO;
using System.Linq;

namespace InvoiceCore;

/// <summary>
/// The glyph names of the Adobe Glyph List, whitespace-separated, as PdfPig ships the list
/// ("name;code" lines, '#' comments) in its font assembly.
/// </summary>
internal static class AdobeGlyphNames
{
    private const string ResourceName = "UglyToad.PdfPig.Fonts.Resources.GlyphList.glyphlist";

    public static string AllText
    {
        get
        {
            using var stream = typeof(UglyToad.PdfPig.Fonts.GlyphList).Assembly.GetManifestResourceStream(ResourceName);
            if (stream is null)
                return string.Empty;
            using var reader = new StreamReader(stream);
            return string.Join("\n", reader.ReadToEnd().Split('\n')
                .Where(line => line.Length > 0 && line[0] != '#' && line.Contains(';'))
                .Select(line => line[..line.IndexOf(';')]));
        }
    }
}
