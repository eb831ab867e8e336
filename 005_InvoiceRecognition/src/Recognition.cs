using System.Collections.Generic;
using System.Linq;
using System.Text;
using InvoiceRecognition.Services.Intelligence;

/// <summary>Text recognition (OCR) of page bitmaps; pages are read without it when none is set.</summary>
internal abstract class RecognitionOptions
{
    public abstract IReadOnlyList<SensorReading> Recognize(PageBitmap bitmap);
}

/// <summary>Elements that recur on the pages of a document, and which element belongs to which.</summary>
internal sealed class LookupSnapshot
{
    public int Id { get; init; }

    public List<TableCandidate> Items { get; init; } = new();

    public Dictionary<ElementBase, TableCandidate> ItemsByKey { get; init; } = new();

    public int Total { get; init; }
}

/// <summary>How a recurring element looks from page to page.</summary>
internal enum ClusterKind
{
    Constant,
    Variable,
    FirstStrong
}

/// <summary>
/// Fonts whose codes are shifted against their characters by a constant (a Caesar shift):
/// the shift is found from the text of each font and undone on the glyphs.
/// </summary>
internal static class CaesarDecoder
{
    internal sealed record FontShift(int Shift);

    /// <summary>Key of a font, with the flag of subset fonts whose codes may be shifted.</summary>
    public static string AppendFlagText(string fontName, bool flag) => flag ? fontName + "|*" : fontName;

    /// <summary>The text shifted back; the same instance when nothing changes.</summary>
    public static string ApplyShift(string text, FontShift shift)
    {
        if (shift.Shift == 0)
            return text;
        var builder = new StringBuilder(text.Length);
        foreach (char ch in text)
            builder.Append(char.IsWhiteSpace(ch) ? ch : (char)(ch + shift.Shift));
        return builder.ToString();
    }

    /// <summary>For each font whose text reads only when shifted, the shift that makes it read best.</summary>
    public static Dictionary<string, FontShift> DecodeDocuments(Dictionary<string, StringBuilder> fontTexts, TuningSettings options)
    {
        var shifts = new Dictionary<string, FontShift>();
        foreach (var (font, builder) in fontTexts)
        {
            string text = builder.ToString();
            if (text.Count(ch => !char.IsWhiteSpace(ch)) < 8 || Readable(text) >= 0.6)
                continue;
            var best = Enumerable.Range(-127, 255).Where(shift => shift != 0)
                .Select(shift => (Shift: shift, Score: Readable(ApplyShift(text, new FontShift(shift)))))
                .MaxBy(candidate => candidate.Score);
            if (best.Score >= 0.9)
                shifts[font] = new FontShift(best.Shift);
        }
        return shifts;
    }

    /// <summary>Share of the characters that plain invoice text is made of.</summary>
    private static double Readable(string text)
    {
        int total = 0, plain = 0;
        foreach (char ch in text)
        {
            if (char.IsWhiteSpace(ch))
                continue;
            total++;
            if (char.IsLetterOrDigit(ch) && ch < 0x250 || ".,:;-/%€()+&'\"#".Contains(ch))
                plain++;
        }
        return total == 0 ? 1 : (double)plain / total;
    }
}

/// <summary>What the chapter export writes: Markdown, or a CII document per chapter.</summary>
internal enum OutputFormat
{
    Markdown,
    CrossIndustryInvoice
}
