using System.Collections.Generic;
using System.Linq;
using System.Text;
using Patagames.Pdf.Net.BasicTypes;
using PgDocument = Patagames.Pdf.Net.PdfDocument;

namespace InvoiceCore;

/// <summary>
/// Font checks and repairs of the PDF/A conversion on the document's objects: which simple font is
/// not embedded, which font program an output carries, and embedding a substitute program.
/// </summary>
internal static class PdfFontEmbedding
{
    private static readonly string[] ProgramKeys = { "FontFile", "FontFile2", "FontFile3" };

    /// <summary>The first font without an embedded program, as a problem text; null when all are embedded.</summary>
    public static string? FindProblem(PgDocument document)
    {
        var font = Fonts(document).FirstOrDefault(candidate => Program(candidate) is null);
        return font is null ? null
            : $"Schrift {PdfAConversion.Entry<PdfTypeName>(font, "BaseFont")?.Value ?? "(ohne Namen)"} ist nicht eingebettet.";
    }

    /// <summary>Name of the first embedded font program, without a subset prefix; empty when there is none.</summary>
    public static string EmbeddedFontName(PgDocument document)
    {
        var font = Fonts(document).FirstOrDefault(candidate => Program(candidate) is not null);
        var name = font is null ? string.Empty : PdfAConversion.Entry<PdfTypeName>(font, "BaseFont")?.Value ?? string.Empty;
        var plus = name.IndexOf('+');
        return plus == 6 ? name[(plus + 1)..] : name;
    }

    /// <summary>Bytes of the first embedded font program; empty when there is none.</summary>
    public static byte[] EmbeddedFontProgram(PgDocument document)
        => Fonts(document).Select(Program).FirstOrDefault(program => program is not null)?.DecodedData ?? System.Array.Empty<byte>();

    /// <summary>Embeds the TrueType program into every simple font that has none; returns how many.</summary>
    public static int EmbedMissingFonts(PgDocument document, byte[] fontProgram)
    {
        var objects = PdfIndirectList.FromPdfDocument(document);
        var embedded = 0;
        foreach (var font in Fonts(document).Where(candidate => Program(candidate) is null).ToList())
        {
            var subtype = PdfAConversion.Entry<PdfTypeName>(font, "Subtype")?.Value;
            if (subtype is not ("Type1" or "MMType1" or "TrueType"))
                continue;

            var fontFile = PdfTypeStream.Create();
            var streamEntries = PdfTypeDictionary.Create();
            streamEntries.SetAt("Length1", Number(fontProgram.Length));
            fontFile.Init(fontProgram, streamEntries);
            var fontFileNumber = objects.Add(fontFile);

            var descriptor = PdfAConversion.Entry<PdfTypeDictionary>(font, "FontDescriptor");
            if (descriptor is null)
            {
                descriptor = PdfTypeDictionary.Create();
                descriptor.SetNameAt("Type", "FontDescriptor", Encoding.ASCII);
                descriptor.SetNameAt("FontName", PdfAConversion.Entry<PdfTypeName>(font, "BaseFont")?.Value ?? "Substitute", Encoding.ASCII);
                descriptor.SetAt("Flags", Number(32));
                descriptor.SetAt("FontBBox", Numbers(-200, -250, 1200, 950));
                descriptor.SetAt("ItalicAngle", Number(0));
                descriptor.SetAt("Ascent", Number(905));
                descriptor.SetAt("Descent", Number(-212));
                descriptor.SetAt("CapHeight", Number(716));
                descriptor.SetAt("StemV", Number(80));
                font.SetAt("FontDescriptor", objects[objects.Add(descriptor)]);
            }
            descriptor.SetAt("FontFile2", objects[fontFileNumber]);
            font.SetNameAt("Subtype", "TrueType", Encoding.ASCII);
            embedded++;
        }
        return embedded;
    }

    /// <summary>The fonts of the document that carry their own program (all but Type0 and Type3).</summary>
    private static IEnumerable<PdfTypeDictionary> Fonts(PgDocument document)
    {
        var objects = PdfIndirectList.FromPdfDocument(document);
        for (var number = 1; number <= objects.LastObjectNum; number++)
        {
            PdfTypeDictionary? dictionary;
            try
            {
                var candidate = objects[number];
                dictionary = candidate is null || candidate.Is<PdfTypeStream>() ? null : candidate.As<PdfTypeDictionary>();
            }
            catch (KeyNotFoundException)
            {
                continue;
            }

            if (dictionary is null || PdfAConversion.Entry<PdfTypeName>(dictionary, "Type")?.Value != "Font")
                continue;
            if (PdfAConversion.Entry<PdfTypeName>(dictionary, "Subtype")?.Value is "Type0" or "Type3")
                continue;
            yield return dictionary;
        }
    }

    private static PdfTypeStream? Program(PdfTypeDictionary font)
    {
        var descriptor = PdfAConversion.Entry<PdfTypeDictionary>(font, "FontDescriptor");
        return descriptor is null ? null
            : ProgramKeys.Select(key => PdfAConversion.Entry<PdfTypeStream>(descriptor, key)).FirstOrDefault(stream => stream is not null);
    }

    // The object model creates numbers only inside arrays.
    private static PdfTypeBase Number(int value) => Numbers(value)[0];

    private static PdfTypeArray Numbers(params int[] values)
    {
        var array = PdfTypeArray.Create();
        foreach (var value in values)
            array.AddInteger(value);
        return array;
    }
}
