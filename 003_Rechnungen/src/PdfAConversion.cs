/*
 * Runs an invoice PDF through DevExpress PDF/A-3b conversion and writes the target only when the
 * result passes every check. ConvertToPdfA3b reads the source once and calls Convert in a loop,
 * each time starting again from the original bytes. Convert first prepares the bytes:
 * PrepareSource edits low-level objects with Patagames while holding MelroLiaGate.Lock, and
 * NormalizeMetadata edits document information and attachments with DevExpress. It then converts,
 * filters the report, and checks the output with CheckStructure, CheckFonts and
 * PdfPageImages.Difference. A failed check can name one Profile flag to turn on for the next
 * round. The substitute font program is probed once and cached in static fields under the same
 * lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Pdf;
using DevExpress.Pdf.Localization;
using Patagames.Pdf.Net.BasicTypes;
using PgDocument = Patagames.Pdf.Net.PdfDocument;

namespace InvoiceCore;

/// <summary>
/// Converts an invoice PDF into a PDF/A-3b document with DevExpress. The source is
/// prepared first (Patagames for the low-level object fixes, DevExpress for the
/// document information and attachments), and the result is written to the target
/// only after its structure, fonts and rendered pages were verified.
/// </summary>
public static class PdfAConversion
{
    // Test seam: when set, ConvertToPdfA3b delegates here (no native DLL).
    public static Func<string, string, PdfAOutcome>? ConvertOverrideForTesting;

    /// <summary>
    /// Cached font program from the one-time probe in SubstituteFontProgram. It stays null when the
    /// probe failed or found a different font, and later calls return that cached null without
    /// probing again.
    /// </summary>
    private static byte[]? substituteFontProgram;
    /// <summary>
    /// Set before the probe runs, so a probe that throws is not repeated on later calls.
    /// </summary>
    private static bool substituteFontProbed;
    /// <summary>
    /// Used by RemoveControlGlyphs to pull a hexadecimal code point out of glyph names that are not
    /// in the Adobe glyph list; capture group 1 is parsed as base 16.
    /// </summary>
    private static readonly Regex HexGlyphName = new Regex(ProtectedStrings.Get(2001329238));

    /// <summary>
    /// Localized through PdfCoreLocalizer, its text is compared with the blocking issue messages in
    /// Convert to detect a failure that embedding the substitute font can cure.
    /// </summary>
    private const PdfCoreStringId SubstitutableFontIssue = (PdfCoreStringId)144;

    /// <summary>
    /// Preparation steps that PrepareSource applies when their flag is set; ConvertToPdfA3b ORs
    /// them together as the checks in Convert ask for them.
    /// </summary>
    [Flags]
    private enum Profile
    {
        /// <summary>
        /// No extra step: only the fixes PrepareSource always applies are made.
        /// </summary>
        None = 0,
        /// <summary>
        /// Removes one key from simple fonts that have no embedded font program; requested after a
        /// rendering difference.
        /// </summary>
        RelaxUnembeddedFonts = 1,
        /// <summary>
        /// Embeds the cached substitute font program; requested when the only blocking issue is the
        /// font one.
        /// </summary>
        SubstituteFont = 2,
        /// <summary>
        /// Prefixes every page's content with a fill-colour stream; requested when the output has
        /// no output intent.
        /// </summary>
        ExplicitPageColour = 4,
    }

    /// <summary>
    /// Returns an outcome instead of throwing: any exception, including a failure to read
    /// sourcePdf, becomes a non-PDF/A outcome carrying the exception message.
    /// </summary>
    public static PdfAOutcome ConvertToPdfA3b(string sourcePdf, string targetPdf)
    {
        // SelfCheck also goes through this entry point, so with an override set it exercises the
        // override rather than the real conversion.
        if (ConvertOverrideForTesting is not null)
            return ConvertOverrideForTesting(sourcePdf, targetPdf);

        try
        {
            // Read once; every round of the loop converts these same original bytes, so
            // preparation steps never stack on a previous round's output.
            var src = File.ReadAllBytes(sourcePdf);

            // Each failed check may name one more preparation step that can remove its
            // cause; the conversion is repeated with the steps collected so far until it
            // succeeds or no new step is left to try.
            Profile profile = Profile.None;
            // Terminates because a round either returns or adds a flag not yet in profile, and
            // there are three flags. That allows at most four rounds, for example None, then
            // SubstituteFont, then SubstituteFont|ExplicitPageColour, then all three.
            while (true)
            {
                // tried is the flag this round's failure asks for, or None when no further step
                // applies.
                var outcome = Convert(src, targetPdf, profile, out var tried);
                // Also returns when the requested step was already active, because repeating the
                // same profile would give the same result.
                if (outcome.IsPdfA || tried == Profile.None || (profile & tried) != 0)
                    return outcome;
                profile |= tried;
            }
        }
        catch (Exception ex)
        {
            // Exceptions from inside Convert, such as converter or file-write failures, end up
            // here and stop the loop.
            return new PdfAOutcome(false, ProtectedStrings.Get(2001329584), ex.Message, string.Empty);
        }
    }

    /// <summary>
    /// One conversion attempt with a fixed profile. Only the final successful branch writes
    /// targetPdf, and every failure branch returns with an empty caveat text.
    /// </summary>
    private static PdfAOutcome Convert(byte[] src, string targetPdf, Profile profile,
                                       out Profile tried)
    {
        // Stays None unless a failure branch below sets a flag that profile does not already
        // contain.
        tried = Profile.None;

        // Collects notices of changes made during preparation and metadata normalisation; they
        // become the outcome's last field on success.
        List<string> caveats = new();
        // The substitute is only fetched once SubstituteFont was requested, so the probe
        // conversion never runs for sources that convert on the first try.
        var substitute = profile.HasFlag(Profile.SubstituteFont) ? SubstituteFontProgram() : null;
        var prepared = PrepareSource(src, caveats, profile, substitute);
        // Set only when PrepareSource refused to drop optional content that changes rendering; no
        // later step can cure that, so tried stays None.
        if (prepared.Error is not null)
            return new PdfAOutcome(false, ProtectedStrings.Get(2001329536), prepared.Error, string.Empty);

        // Both streams are disposed at the end of the method; NormalizeMetadata always returns a
        // fresh stream positioned at the start.
        using var input = NormalizeMetadata(prepared.Bytes, caveats, prepared.CreatorMissing, prepared.ProducerMissing);
        using var converter = new PdfDocumentConverter(input, null, true);
        converter.Convert(PdfCompatibility.PdfA3b);

        var report = converter.ConversionReport;
        // A missing report counts as Success, so the method then relies on the output checks
        // alone.
        var status = report?.ConversionStatus ?? PdfConversionStatus.Success;
        // Information-level messages are dropped, and the rest are trimmed, stripped of empties
        // and de-duplicated to form the notes text.
        var issues = report?.Issues == null ? new List<string>()
            : report.Issues.Where(issue => issue.Severity != PdfConversionIssueSeverity.Information)
                .Select(issue => issue.Message?.Trim() ?? string.Empty)
                .Where(issue => issue.Length > 0).Distinct().ToList();

        // A failed conversion whose only blocking issue is the font one can still be
        // rescued by embedding the substitute font program into the source.
        var fontIssueOnly = false;
        // PartialSuccess is accepted like Success; any other status must be explained by the font
        // issue alone or the attempt fails here.
        if (status != PdfConversionStatus.Success && status != PdfConversionStatus.PartialSuccess)
        {
            // Trimmed the same way as the report messages so the string comparison below can
            // match.
            var fontIssue = PdfCoreLocalizer.GetString(SubstitutableFontIssue).Trim();
            // Keeps only error-level messages. Empty messages are not filtered here, so an empty
            // message alongside the font message counts as a second blocking issue.
            var blockingIssues = report!.Issues.Where(issue => issue.Severity != PdfConversionIssueSeverity.Warning
                        && issue.Severity != PdfConversionIssueSeverity.Information)
                    .Select(issue => issue.Message?.Trim() ?? string.Empty)
                    .Distinct().ToList();
            // Exactly one distinct blocking message is required. For example, the font message
            // plus any other error gives a count of 2 and fails.
            fontIssueOnly = blockingIssues.Count == 1 && blockingIssues[0] == fontIssue;
            if (!fontIssueOnly)
                return new PdfAOutcome(false, status.ToString(), string.Join(ProtectedStrings.Get(2001284798), issues), string.Empty);
            // The issue is accepted only when this round really embedded the substitute; otherwise
            // the round fails and, if not tried yet, asks for SubstituteFont.
            if (!prepared.FontSubstituted)
            {
                if (!profile.HasFlag(Profile.SubstituteFont))
                    tried = Profile.SubstituteFont;
                return new PdfAOutcome(false, ProtectedStrings.Get(2001329559), ProtectedStrings.Get(2001329632), string.Empty);
            }
            // Removes the font message from the notes because the substitution is reported among
            // the caveats instead.
            issues.Remove(fontIssue);
        }

        var notes = string.Join(ProtectedStrings.Get(2001284798), issues);
        using var output = new MemoryStream();
        // Saved to memory rather than to the target so that nothing is written before all checks
        // pass.
        converter.SaveDocument(output);
        // Rewound because CheckStructure loads from the current position.
        output.Position = 0;

        // The report is not trusted on its own: the output is checked for its
        // structure, its fonts and its rendering before it is written.
        var structureProblem = CheckStructure(output, out var missingOutputIntent);
        // Only a missing output intent leads to a retry; the optional-content problem fails
        // without one.
        if (structureProblem is not null)
        {
            if (missingOutputIntent && !profile.HasFlag(Profile.ExplicitPageColour))
                tried = Profile.ExplicitPageColour;
            return new PdfAOutcome(false, ProtectedStrings.Get(2001329534), structureProblem, string.Empty);
        }

        // Copied to an array because CheckFonts, the page comparison and the final write all take
        // bytes.
        var converted = output.ToArray();
        var fontProblem = CheckFonts(converted);
        // Font problems have no preparation step to cure them, so no flag is requested.
        if (fontProblem is not null)
            return new PdfAOutcome(false, ProtectedStrings.Get(2001329534), fontProblem, string.Empty);

        // Compares the rendered pages of the original source, not the prepared bytes, with the
        // output.
        var difference = PdfPageImages.Difference(src, converted);
        if (difference is not null)
        {
            // The only escalation for a rendering difference. After it was tried, a remaining
            // difference ends the loop.
            if (!profile.HasFlag(Profile.RelaxUnembeddedFonts))
                tried = Profile.RelaxUnembeddedFonts;
            return new PdfAOutcome(false, ProtectedStrings.Get(2001329522), difference, string.Empty);
        }

        // The target is written only here, so a failed attempt leaves any existing file untouched.
        File.WriteAllBytes(targetPdf, converted);
        // A run rescued by font substitution reports PartialSuccess even though its status was a
        // failure.
        return new PdfAOutcome(true,
            fontIssueOnly ? PdfConversionStatus.PartialSuccess.ToString() : status.ToString(),
            notes, string.Join(ProtectedStrings.Get(2001284798), caveats));
    }

    /// <summary>
    /// Returns null when Patagames is not initialised, and that case is not cached, so a later call
    /// after initialisation still probes.
    /// </summary>
    private static byte[]? SubstituteFontProgram()
    {
        if (!Patagames.Pdf.Net.PdfCommon.IsInitialize)
            return null;

        // The lock covers both the probe flag and the Patagames calls, so concurrent callers wait
        // and then all see the same cached result.
        lock (MelroLiaGate.Lock)
        {
            if (substituteFontProbed)
                return substituteFontProgram;
            substituteFontProbed = true;

            try
            {
                // The font program DevExpress embeds when it converts a sample page is
                // taken over as the substitute for sources it cannot convert otherwise.
                using var converter = new PdfDocumentConverter(new MemoryStream(FontSamplePdf()), null, true);
                converter.Convert(PdfCompatibility.PdfA3b);
                using var output = new MemoryStream();
                converter.SaveDocument(output);
                using var document = PgDocument.Load(output.ToArray(), null, null);
                // The program is taken only when the embedded font has the expected name;
                // otherwise null stays cached.
                if (PdfFontEmbedding.EmbeddedFontName(document) == ProtectedStrings.Get(2001329478))
                    substituteFontProgram = PdfFontEmbedding.EmbeddedFontProgram(document);
            }
            catch
            {
                // Without a substitute the escalation simply has nothing to embed.
            }
            return substituteFontProgram;
        }
    }

    /// <summary>
    /// The same sample also serves as the first SelfCheck case, which expects it to convert to
    /// PDF/A.
    /// </summary>
    private static byte[] FontSamplePdf()
        => BuildPdf(new[]
        {
            ProtectedStrings.Get(2001329499),
            ProtectedStrings.Get(2001328819),
            ProtectedStrings.Get(2001328867),
            StreamObject(ProtectedStrings.Get(2001328640), string.Empty),
        });

    /// <summary>
    /// Wraps content as a stream object whose length entry is content.Length. This is a character
    /// count, which equals the byte count because BuildPdf encodes the document as ASCII.
    /// </summary>
    private static string StreamObject(string content, string extraEntries)
        => $"{ProtectedStrings.Get(2001328739)}{extraEntries}{ProtectedStrings.Get(2001328757)}{content.Length}{ProtectedStrings.Get(2001328709)}{content}{ProtectedStrings.Get(2001328727)}";

    /// <summary>
    /// Returns an empty list when all cases pass. Each failure adds one line with the case name,
    /// status, details and notes.
    /// </summary>
    public static List<string> SelfCheck()
    {
        var failures = new List<string>();
        // A fresh GUID-named folder per run keeps concurrent runs apart; it is deleted afterwards.
        var folder = Path.Combine(Path.GetTempPath(),
            ProtectedStrings.Get(2001329063) + Guid.NewGuid().ToString(ProtectedStrings.Get(2001329079)));
        Directory.CreateDirectory(folder);
        try
        {
            // The first three cases expect a PDF/A result whose notes contain the given text. Two
            // of them pass an empty string, which any notes contain.
            Expect(ProtectedStrings.Get(2001329039), FontSamplePdf(), true, string.Empty);
            Expect(ProtectedStrings.Get(2001329025), BuildPdf(new[]
                {
                    ProtectedStrings.Get(2001329499),
                    ProtectedStrings.Get(2001328819),
                    ProtectedStrings.Get(2001329132),
                    StreamObject(ProtectedStrings.Get(2001328919), string.Empty),
                    StreamObject(ProtectedStrings.Get(2001328969), ProtectedStrings.Get(2001328298)),
                }), true, ProtectedStrings.Get(2001328381));
            Expect(ProtectedStrings.Get(2001328328), SinglePagePdf(ProtectedStrings.Get(2001328337)), true, ProtectedStrings.Get(2001328165));
            // Expects a failed outcome with the status Convert gives when PrepareSource reports an
            // error, and no target file.
            Expect(ProtectedStrings.Get(2001328130), SinglePagePdf(ProtectedStrings.Get(2001328233)), false, ProtectedStrings.Get(2001329536));
        }
        catch (Exception ex)
        {
            // An exception stops the remaining cases; the inner exception's message is preferred
            // when one exists.
            failures.Add((ex.InnerException ?? ex).Message);
        }
        finally
        {
            try
            {
                // Cleanup failures are swallowed so they cannot replace the result.
                Directory.Delete(folder, true);
            }
            catch
            {
            }
        }
        return failures;

        // Writes the PDF into the temporary folder and runs it through the public entry point. A
        // passing PDF/A case needs the target file; a failing case needs the target to be absent.
        void Expect(string name, byte[] pdf, bool expectPdfA, string expected)
        {
            var source = Path.Combine(folder, name + ProtectedStrings.Get(2001325800));
            var target = Path.Combine(folder, name + ProtectedStrings.Get(2001325821));
            File.WriteAllBytes(source, pdf);
            var outcome = ConvertToPdfA3b(source, target);
            var passed = outcome.IsPdfA == expectPdfA && (expectPdfA
                ? File.Exists(target) && outcome.Notes.Contains(expected, StringComparison.Ordinal)
                : !File.Exists(target) && outcome.Status == expected);
            if (!passed)
                failures.Add($"{name}{ProtectedStrings.Get(2001329700)}{outcome.Status}{ProtectedStrings.Get(2001284798)}{outcome.Details}{ProtectedStrings.Get(2001284798)}{outcome.Notes}".Trim());
        }
    }

    /// <summary>
    /// Builds a minimal PDF from object bodies numbered from 1 in array order, with a
    /// cross-reference section and trailer built from ProtectedStrings pieces.
    /// </summary>
    private static byte[] BuildPdf(string[] objects)
    {
        var pdf = new StringBuilder(ProtectedStrings.Get(2001328253));
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            // The builder length before each object is its byte offset, because every character is
            // encoded as one ASCII byte.
            offsets.Add(pdf.Length);
            pdf.Append(i + 1).Append(ProtectedStrings.Get(2001328205)).Append(objects[i]).Append(ProtectedStrings.Get(2001328195));
        }

        // Offset of the cross-reference section, written after the trailer pieces.
        var xref = pdf.Length;
        // The entry count is objects.Length + 1 because the table also includes object 0. For
        // example, 4 objects give 5 entries.
        pdf.Append(ProtectedStrings.Get(2001328208)).Append(objects.Length + 1).Append(ProtectedStrings.Get(2001328550));
        foreach (var offset in offsets)
            pdf.Append(offset.ToString(ProtectedStrings.Get(2001328522))).Append(ProtectedStrings.Get(2001328540));
        pdf.Append(ProtectedStrings.Get(2001328623)).Append(objects.Length + 1).Append(ProtectedStrings.Get(2001328631))
            .Append(xref).Append(ProtectedStrings.Get(2001328598));
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    /// <summary>
    /// Loads the converted output with DevExpress. A non-null result is the problem text, and
    /// missingOutputIntent tells the caller which problem it was.
    /// </summary>
    private static string? CheckStructure(Stream pdf, out bool missingOutputIntent)
    {
        missingOutputIntent = false;
        using var processor = new PdfDocumentProcessor();
        processor.LoadDocument(pdf, true);
        var document = processor.Document;
        // A null and an empty collection both count as missing.
        if (document.OutputIntents == null || document.OutputIntents.Count == 0)
        {
            missingOutputIntent = true;
            return ProtectedStrings.Get(2001328420);
        }
        if (document.OptionalContentProperties is not null)
            return ProtectedStrings.Get(2001328469);
        return null;
    }

    private static string? CheckFonts(byte[] pdf)
    {
        // Without an initialised Patagames library the font check is skipped and treated as
        // passed.
        if (!Patagames.Pdf.Net.PdfCommon.IsInitialize)
            return null;

        // Patagames work is serialised on the shared lock, like in PrepareSource and
        // SubstituteFontProgram.
        lock (MelroLiaGate.Lock)
        {
            using var document = PgDocument.Load(pdf, null, null);
            // Checks run in a fixed order: annotations, then PdfFontEmbedding's embedding check,
            // then per-font encoding. The first problem found is returned.
            if (HasAnnotationWithoutAppearance(document))
                return ProtectedStrings.Get(2001327765);

            var embeddingProblem = PdfFontEmbedding.FindProblem(document);
            if (embeddingProblem is not null)
                return embeddingProblem;

            // Only fonts of the single subtype that Fonts selects when allSimpleFonts is false are
            // inspected here.
            foreach (var font in Fonts(document, false))
            {
                var descriptor = Entry<PdfTypeDictionary>(font, ProtectedStrings.Get(2001327632));
                if (descriptor is null)
                    continue;
                // Fonts whose descriptor integer has the bit with value 4 set are skipped, the
                // same test AddMissingBaseEncoding uses. A missing entry counts as 0.
                if (((Entry<PdfTypeNumber>(descriptor, ProtectedStrings.Get(2001327743))?.IntValue ?? 0) & 4) != 0)
                    continue;
                var problem = EncodingProblem(font, descriptor);
                if (problem is not null)
                    return $"{ProtectedStrings.Get(2001327731)}{Entry<PdfTypeName>(font, ProtectedStrings.Get(2001327708))?.Value ?? ProtectedStrings.Get(2001328045)}{ProtectedStrings.Get(2001328060)}{problem}{ProtectedStrings.Get(2001328098)}";
            }
            return null;
        }
    }

    /// <summary>
    /// Flags an annotation that lacks one key and is not one of two exempt subtypes, unless its
    /// rectangle has zero width and zero height.
    /// </summary>
    private static bool HasAnnotationWithoutAppearance(PgDocument document)
    {
        var pages = new List<PdfTypeDictionary>();
        // A document without a root has no pages to inspect and passes.
        if (document.Root is not null)
            CollectPages(Entry<PdfTypeDictionary>(document.Root, ProtectedStrings.Get(2001328117)), pages, 0);

        foreach (var page in pages)
        {
            var annotations = Entry<PdfTypeArray>(page, ProtectedStrings.Get(2001328073));
            if (annotations is null)
                continue;
            for (var i = 0; i < annotations.Count; i++)
            {
                var annotation = annotations[i]?.As<PdfTypeDictionary>(false);
                if (annotation is null || annotation.ContainsKey(ProtectedStrings.Get(2001328092)))
                    continue;
                var subtype = Entry<PdfTypeName>(annotation, ProtectedStrings.Get(2001328087))?.Value;
                if (subtype == ProtectedStrings.Get(2001327909) || subtype == ProtectedStrings.Get(2001327929))
                    continue;
                var rect = Entry<PdfTypeArray>(annotation, ProtectedStrings.Get(2001327922));
                // A missing or malformed rectangle counts as visible. For example, [10 10 10 10]
                // is accepted and skipped, while [0 0 100 20] returns true.
                if (rect is null || rect.Count != 4
                    || rect.GetRealAt(0) != rect.GetRealAt(2) || rect.GetRealAt(1) != rect.GetRealAt(3))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Depth-first walk of the page tree that collects leaf nodes in document order. A node with a
    /// kids array is treated as interior even when the array is empty.
    /// </summary>
    private static void CollectPages(PdfTypeDictionary? node, List<PdfTypeDictionary> pages, int depth)
    {
        // The depth limit stops reference cycles. Nodes deeper than 50 levels below the root are
        // ignored without an error.
        if (node is null || depth > 50)
            return;

        var kids = Entry<PdfTypeArray>(node, ProtectedStrings.Get(2001327879));
        if (kids is not null)
        {
            for (var i = 0; i < kids.Count; i++)
                CollectPages(kids[i]?.As<PdfTypeDictionary>(false), pages, depth + 1);
            return;
        }
        pages.Add(node);
    }

    /// <summary>
    /// Reads the encoding either as a plain name or as a dictionary holding a base name and a
    /// differences array; other shapes give a null name and fail the first test.
    /// </summary>
    private static string? EncodingProblem(PdfTypeDictionary font, PdfTypeDictionary descriptor)
    {
        var encoding = font.ContainsKey(ProtectedStrings.Get(2001327896)) ? font[ProtectedStrings.Get(2001327896)] : null;
        var name = encoding?.As<PdfTypeName>(false)?.Value;
        PdfTypeArray? differences = null;
        if (name == null)
        {
            var dictionary = encoding?.As<PdfTypeDictionary>(false);
            if (dictionary is not null)
            {
                name = Entry<PdfTypeName>(dictionary, ProtectedStrings.Get(2001327977))?.Value;
                differences = Entry<PdfTypeArray>(dictionary, ProtectedStrings.Get(2001327994));
            }
        }

        // Only two base encoding names pass. A dictionary without a base name fails here, which is
        // why PrepareSource adds one through AddMissingBaseEncoding.
        if (name != ProtectedStrings.Get(2001327940) && name != ProtectedStrings.Get(2001327954))
            return ProtectedStrings.Get(2001327291);
        // Without a differences array the standard encoding is enough, and the cmap test below is
        // not reached.
        if (differences is null)
            return null;

        for (var i = 0; i < differences.Count; i++)
        {
            var glyph = differences[i]?.As<PdfTypeName>(false)?.Value;
            // Non-name items, such as the integer start codes, are skipped.
            if (glyph != null && !AdobeGlyphList.Contains(glyph))
                return ProtectedStrings.Get(2001327253) + glyph + ProtectedStrings.Get(2001327357);
        }

        // A font with custom glyph names must also have a Windows Unicode cmap subtable in its
        // embedded program.
        if (!HasUnicodeCmap(descriptor))
            return ProtectedStrings.Get(2001327313);
        return null;
    }

    // Looks for a Windows Unicode (platform 3, encoding 1) subtable in the cmap table
    // of the embedded TrueType program.
    private static bool HasUnicodeCmap(PdfTypeDictionary descriptor)
    {
        var fontFile = Entry<PdfTypeStream>(descriptor, ProtectedStrings.Get(2001327123))
                       ?? Entry<PdfTypeStream>(descriptor, ProtectedStrings.Get(2001327203));
        var data = fontFile?.DecodedData;
        // Twelve bytes is the sfnt header size; a shorter or absent program cannot hold a table
        // directory.
        if (data == null || data.Length < 12)
            return false;

        // The table count is read from byte 4 of the header, and records of 16 bytes start at 12.
        // For example, the third record starts at 12 + 2 × 16 = 44.
        var tableCount = ReadBigEndianUInt16(data, 4);
        for (var table = 0; table < tableCount; table++)
        {
            var record = 12 + table * 16;
            if (record + 16 > data.Length)
                return false;
            if (data[record] == (byte)'c' && data[record + 1] == (byte)'m' && data[record + 2] == (byte)'a' && data[record + 3] == (byte)'p')
            {
                // The table offset is the 32-bit big-endian value at record bytes 8 to 11, built
                // from two 16-bit reads. For example, words 0x0001 and 0x0200 give 66048.
                var cmap = (long)ReadBigEndianUInt16(data, record + 8) << 16 | (uint)ReadBigEndianUInt16(data, record + 10);
                if (cmap + 4L > data.Length)
                    return false;
                // The cmap header holds the subtable count at offset 2, followed by 8-byte
                // encoding records that begin with the platform and encoding IDs.
                var subtableCount = ReadBigEndianUInt16(data, (int)cmap + 2);
                for (var subtable = 0; subtable < subtableCount; subtable++)
                {
                    var entry = cmap + 4L + subtable * 8L;
                    if (entry + 8L > data.Length)
                        return false;
                    if (ReadBigEndianUInt16(data, (int)entry) == 3 && ReadBigEndianUInt16(data, (int)entry + 2) == 1)
                        return true;
                }
                // Only the first cmap record is examined; a cmap without a (3,1) record fails.
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Scans every indirect object number, skipping unreadable objects and streams. It keeps
    /// dictionaries whose type entry matches and whose subtype is the first value, or one of two
    /// more when allSimpleFonts is set.
    /// </summary>
    private static List<PdfTypeDictionary> Fonts(PgDocument document, bool allSimpleFonts)
    {
        var fonts = new List<PdfTypeDictionary>();
        var objects = PdfIndirectList.FromPdfDocument(document);
        for (var number = 1; number <= objects.LastObjectNum; number++)
        {
            PdfTypeBase candidate;
            try
            {
                candidate = objects[number];
            }
            catch
            {
                continue;
            }

            if (candidate is null || candidate.Is<PdfTypeStream>() || !candidate.Is<PdfTypeDictionary>())
                continue;
            var dictionary = candidate.As<PdfTypeDictionary>(false);
            if (Entry<PdfTypeName>(dictionary, ProtectedStrings.Get(2001327219))?.Value != ProtectedStrings.Get(2001327172))
                continue;
            var subtype = Entry<PdfTypeName>(dictionary, ProtectedStrings.Get(2001328087))?.Value;
            if (subtype == ProtectedStrings.Get(2001327193)
                || allSimpleFonts && (subtype == ProtectedStrings.Get(2001327534) || subtype == ProtectedStrings.Get(2001327522)))
                fonts.Add(dictionary);
        }
        return fonts;
    }

    /// <summary>
    /// Returns null when the dictionary is null or the key is absent or null; otherwise it returns
    /// the As&lt;T&gt;(false) result, which callers null-check before use.
    /// </summary>
    internal static T? Entry<T>(PdfTypeDictionary? dictionary, string key) where T : PdfTypeBase
    {
        if (dictionary is null || !dictionary.ContainsKey(key))
            return default;
        var value = dictionary[key];
        if (value is null)
            return default;
        return value.As<T>(false);
    }

    /// <summary>
    /// Returns 1 when it added a base encoding name, so callers can count the fonts changed with
    /// Sum.
    /// </summary>
    private static int AddMissingBaseEncoding(PdfTypeDictionary font)
    {
        if (!font.ContainsKey(ProtectedStrings.Get(2001327896)))
            return 0;
        var encoding = font[ProtectedStrings.Get(2001327896)].As<PdfTypeDictionary>(false);
        if (encoding is null)
            return 0;

        // Acts only on encoding dictionaries that have a differences array but no base name, which
        // EncodingProblem would otherwise reject.
        if (encoding.ContainsKey(ProtectedStrings.Get(2001327977))
            || Entry<PdfTypeArray>(encoding, ProtectedStrings.Get(2001327994)) is null)
            return 0;
        var descriptor = Entry<PdfTypeDictionary>(font, ProtectedStrings.Get(2001327632));
        // Fonts without a descriptor, or with the bit valued 4 set, are left alone, matching the
        // fonts CheckFonts skips.
        if (descriptor is null || ((Entry<PdfTypeNumber>(descriptor, ProtectedStrings.Get(2001327743))?.IntValue ?? 0) & 4) != 0)
            return 0;

        // Sets the first of the two base names that EncodingProblem accepts.
        encoding.SetNameAt(ProtectedStrings.Get(2001327977), ProtectedStrings.Get(2001327940), Encoding.ASCII);
        return 1;
    }

    // Drops the control-character glyph names from a font's Differences array.
    private static int RemoveControlGlyphs(PdfTypeDictionary font)
    {
        // Entry tolerates a null encoding, so the null test after the second lookup covers both
        // values.
        var encoding = Entry<PdfTypeDictionary>(font, ProtectedStrings.Get(2001327896));
        var differences = Entry<PdfTypeArray>(encoding, ProtectedStrings.Get(2001327994));
        if (encoding is null || differences is null)
            return 0;

        var kept = new List<(int Code, string Glyph)>();
        var code = 0;
        var removed = 0;
        // Replays the differences semantics: an integer sets the next code, and each name takes
        // the current code and then increments it. For example, [32 /a /b 40 /c] maps 32, 33 and
        // 40.
        for (var i = 0; i < differences.Count; i++)
        {
            var item = differences[i];
            var number = item?.As<PdfTypeNumber>(false);
            if (number is not null)
            {
                code = number.IntValue;
                continue;
            }

            var glyph = item?.As<PdfTypeName>(false)?.Value;
            // Any item that is neither an integer nor a name aborts the cleanup and leaves the
            // array unchanged.
            if (glyph == null)
                return 0;
            var match = AdobeGlyphList.Contains(glyph) ? Match.Empty : HexGlyphName.Match(glyph);
            // Listed glyph names never count as control characters. Unmatched names get -1, so
            // they are kept.
            var codePoint = match.Success ? System.Convert.ToInt32(match.Groups[1].Value, 16) : -1;
            // Removes C0 controls 0 to 31 and DEL/C1 127 to 159. For example, a captured
            // hexadecimal 1F parses to 31 and is removed.
            if (codePoint is >= 0 and < 32 or >= 127 and <= 159)
                removed++;
            else
                kept.Add((code, glyph));
            // The code advances for removed names too, so the glyphs that are kept keep their
            // original codes.
            code++;
        }

        if (removed == 0)
            return 0;
        if (kept.Count == 0)
        {
            // An emptied array is removed rather than left empty. AddMissingBaseEncoding, which
            // runs later, then skips this font.
            encoding.Remove(ProtectedStrings.Get(2001327994));
            return removed;
        }

        differences.Clear();
        var next = -1;
        foreach (var (keptCode, keptGlyph) in kept)
        {
            // An integer is written only when a code breaks the run. For example, kept (32,a) and
            // (34,c) after removing 33 become [32 /a 34 /c].
            if (keptCode != next)
                differences.AddInteger(keptCode);
            differences.AddName(keptGlyph, Encoding.ASCII);
            next = keptCode + 1;
        }
        return removed;
    }

    /// <summary>
    /// True when the descriptor has any of three font-file keys; a font without a descriptor counts
    /// as unembedded.
    /// </summary>
    private static bool HasEmbeddedFontProgram(PdfTypeDictionary font)
    {
        var descriptor = Entry<PdfTypeDictionary>(font, ProtectedStrings.Get(2001327632));
        return descriptor is not null
               && (descriptor.ContainsKey(ProtectedStrings.Get(2001327536))
                   || descriptor.ContainsKey(ProtectedStrings.Get(2001327123))
                   || descriptor.ContainsKey(ProtectedStrings.Get(2001327203)));
    }

    /// <summary>
    /// Returns the original bytes when Patagames is not initialised, when there is no root, when
    /// nothing changed, or when an exception is thrown. A non-null Error means the source must not
    /// be converted.
    /// </summary>
    private static PreparedSource PrepareSource(byte[] source, List<string> caveats, Profile profile, byte[]? substituteFont)
    {
        var unchanged = new PreparedSource { Bytes = source };
        if (!Patagames.Pdf.Net.PdfCommon.IsInitialize)
            return unchanged;

        lock (MelroLiaGate.Lock)
        {
            try
            {
                using var document = PgDocument.Load(source, null, null);
                var root = document.Root;
                if (root is null)
                    return unchanged;

                var changed = false;
                // One root entry is always removed when present, with a caveat noting it.
                if (root.ContainsKey(ProtectedStrings.Get(2001327489)))
                {
                    root.Remove(ProtectedStrings.Get(2001327489));
                    changed = true;
                    caveats.Add(ProtectedStrings.Get(2001327510));
                }

                if (root.ContainsKey(ProtectedStrings.Get(2001327580)))
                {
                    // Classified before the removal, because the classification decides whether
                    // the render comparison below is needed.
                    var plain = IsPlainOptionalContent(Entry<PdfTypeDictionary>(root, ProtectedStrings.Get(2001327580)));
                    root.Remove(ProtectedStrings.Get(2001327580));
                    changed = true;
                    if (plain)
                    {
                        caveats.Add(ProtectedStrings.Get(2001327401));
                    }
                    else
                    {
                        // Removing non-trivial optional content is only acceptable when
                        // the pages render the same with and without it.
                        using var withoutOptionalContent = new MemoryStream();
                        // The saved copy also includes the earlier root-key removal, so the
                        // comparison covers both edits.
                        document.Save(withoutOptionalContent, Patagames.Pdf.Enums.SaveFlags.NoIncremental, 0);
                        var stripped = withoutOptionalContent.ToArray();
                        // Both rendering modes of SameImage must match the original; a single
                        // difference blocks the whole conversion.
                        if (!PdfPageImages.SameImage(source, stripped, false) || !PdfPageImages.SameImage(source, stripped, true))
                        {
                            unchanged.Error = ProtectedStrings.Get(2001327467);
                            return unchanged;
                        }
                        caveats.Add(ProtectedStrings.Get(2001326629));
                    }
                }

                var clearedFlags = 0;
                var objects = PdfIndirectList.FromPdfDocument(document);
                // Clears one boolean key when it is true on stream objects whose subtype matches a
                // fixed name; non-stream objects are ignored.
                for (var number = 1; number <= objects.LastObjectNum; number++)
                {
                    PdfTypeBase candidate;
                    try
                    {
                        candidate = objects[number];
                    }
                    catch
                    {
                        continue;
                    }

                    var dictionary = candidate is not null && candidate.Is<PdfTypeStream>()
                        ? candidate.As<PdfTypeStream>(true)?.Dictionary : null;
                    if (dictionary is null || !dictionary.ContainsKey(ProtectedStrings.Get(2001328087)))
                        continue;
                    if (dictionary[ProtectedStrings.Get(2001328087)].As<PdfTypeName>(true)?.Value != ProtectedStrings.Get(2001329522)
                        || !dictionary.ContainsKey(ProtectedStrings.Get(2001326707)))
                        continue;
                    if (dictionary[ProtectedStrings.Get(2001326707)].As<PdfTypeBoolean>(true)?.Value != true)
                        continue;
                    dictionary.Remove(ProtectedStrings.Get(2001326707));
                    clearedFlags++;
                }
                if (clearedFlags > 0)
                {
                    changed = true;
                    caveats.Add($"{ProtectedStrings.Get(2001326685)}{clearedFlags}{ProtectedStrings.Get(2001327017)}");
                }

                // Runs before AddMissingBaseEncoding so that fonts whose differences become empty
                // get no base name added.
                var controlGlyphs = Fonts(document, false).Sum(RemoveControlGlyphs);
                if (controlGlyphs > 0)
                {
                    changed = true;
                    caveats.Add($"{controlGlyphs}{ProtectedStrings.Get(2001326985)}");
                }

                var baseEncodings = Fonts(document, false).Sum(AddMissingBaseEncoding);
                if (baseEncodings > 0)
                {
                    changed = true;
                    caveats.Add($"{ProtectedStrings.Get(2001327059)}{baseEncodings}{ProtectedStrings.Get(2001326901)}");
                }

                // Considers every simple-font subtype, not only the one CheckFonts inspects, and
                // removes a key only from fonts without an embedded program.
                if (profile.HasFlag(Profile.RelaxUnembeddedFonts))
                {
                    var relaxed = 0;
                    foreach (var font in Fonts(document, true))
                    {
                        if (font.ContainsKey(ProtectedStrings.Get(2001326873)) && !HasEmbeddedFontProgram(font))
                        {
                            font.Remove(ProtectedStrings.Get(2001326873));
                            relaxed++;
                        }
                    }
                    if (relaxed > 0)
                    {
                        changed = true;
                        caveats.Add($"{ProtectedStrings.Get(2001326953)}{relaxed}{ProtectedStrings.Get(2001326922)}");
                    }
                }

                var fontSubstituted = false;
                // Counts as substituted only when EmbedMissingFonts reports at least one font.
                // Convert depends on that flag to accept the font issue.
                if (profile.HasFlag(Profile.SubstituteFont) && substituteFont != null
                    && PdfFontEmbedding.EmbedMissingFonts(document, substituteFont) > 0)
                {
                    changed = true;
                    fontSubstituted = true;
                    caveats.Add(ProtectedStrings.Get(2001326261));
                }

                if (profile.HasFlag(Profile.ExplicitPageColour))
                {
                    // Every page's content is prefixed with an explicit fill colour.
                    var pages = new List<PdfTypeDictionary>();
                    CollectPages(Entry<PdfTypeDictionary>(root, ProtectedStrings.Get(2001328117)), pages, 0);
                    var prefixed = 0;
                    foreach (var page in pages)
                    {
                        if (!page.ContainsKey(ProtectedStrings.Get(2001326122)))
                            continue;

                        var streams = new List<int>();
                        // Contents may be one stream or an array of streams; both are reduced to a
                        // list of object numbers.
                        var contents = page[ProtectedStrings.Get(2001326122)];
                        var array = contents.As<PdfTypeArray>(false);
                        if (array is not null)
                        {
                            for (var i = 0; i < array.Count; i++)
                                streams.Add(array[i]?.As<PdfTypeStream>(false)?.ObjectNumber ?? 0);
                        }
                        else
                        {
                            streams.Add(contents.As<PdfTypeStream>(false)?.ObjectNumber ?? 0);
                        }

                        // Pages with an empty array, a direct stream or any non-stream element are
                        // skipped, because only indirect streams can be re-referenced by number.
                        if (streams.Count == 0 || streams.Any(stream => stream <= 0))
                            continue;

                        var prefix = PdfTypeStream.Create();
                        // The PDF operator "0 g" sets the fill colour to DeviceGray black before
                        // the page's own content runs.
                        prefix.Init("0 g\n"u8.ToArray(), PdfTypeDictionary.Create());
                        var replaced = PdfTypeArray.Create();
                        // The prefix is registered as a new indirect object and placed first,
                        // followed by the original streams in their original order.
                        replaced.AddIndirect(objects, objects.Add(prefix));
                        foreach (var stream in streams)
                            replaced.AddIndirect(objects, stream);
                        page.SetAt(ProtectedStrings.Get(2001326122), replaced);
                        prefixed++;
                    }
                    if (prefixed > 0)
                    {
                        changed = true;
                        caveats.Add(ProtectedStrings.Get(2001326139));
                    }
                }

                // Returning the same source bytes keeps the creator and producer flags false, so
                // NormalizeMetadata leaves those fields as they are.
                if (!changed)
                    return unchanged;

                // Records whether these fields were empty before the save, so NormalizeMetadata
                // can clear any value that appears afterwards.
                var creatorMissing = string.IsNullOrEmpty(document.Creator);
                var producerMissing = string.IsNullOrEmpty(document.Producer);
                using var output = new MemoryStream();
                // A non-incremental save writes the whole edited file instead of appending an
                // update section.
                document.Save(output, Patagames.Pdf.Enums.SaveFlags.NoIncremental, 0);
                return new PreparedSource
                {
                    Bytes = output.ToArray(),
                    CreatorMissing = creatorMissing,
                    ProducerMissing = producerMissing,
                    FontSubstituted = fontSubstituted,
                };
            }
            catch
            {
                return new PreparedSource { Bytes = source };
            }
        }
    }

    /// <summary>
    /// True only when removing the optional content cannot hide anything: no non-empty first list,
    /// and a default configuration, if present, with the accepted base state and no lists that
    /// switch groups.
    /// </summary>
    private static bool IsPlainOptionalContent(PdfTypeDictionary? properties)
    {
        // A missing or non-dictionary properties entry is treated as not plain, which forces the
        // render comparison.
        if (properties is null)
            return false;

        if (properties.ContainsKey(ProtectedStrings.Get(2001326473)))
        {
            var list = properties[ProtectedStrings.Get(2001326473)].As<PdfTypeArray>(true);
            if (list is not null && list.Count > 0)
                return false;
        }

        // With no default configuration, the content is plain.
        if (!properties.ContainsKey(ProtectedStrings.Get(2001326495)))
            return true;
        var configuration = properties[ProtectedStrings.Get(2001326495)].As<PdfTypeDictionary>(true);
        if (configuration is null)
            return false;

        if (configuration.ContainsKey(ProtectedStrings.Get(2001326487)))
        {
            var baseState = configuration[ProtectedStrings.Get(2001326487)].As<PdfTypeName>(true)?.Value;
            if (baseState != null && baseState != ProtectedStrings.Get(2001326567))
                return false;
        }

        if (configuration.ContainsKey(ProtectedStrings.Get(2001326590)))
        {
            var list = configuration[ProtectedStrings.Get(2001326590)].As<PdfTypeArray>(true);
            if (list is not null && list.Count > 0)
                return false;
        }

        // A non-empty third list is accepted only when every group in the properties array has
        // default usage.
        if (configuration.ContainsKey(ProtectedStrings.Get(2001326576)))
        {
            var list = configuration[ProtectedStrings.Get(2001326576)].As<PdfTypeArray>(true);
            if (list is not null && list.Count > 0)
            {
                if (!properties.ContainsKey(ProtectedStrings.Get(2001326539)))
                    return false;
                var groups = properties[ProtectedStrings.Get(2001326539)].As<PdfTypeArray>(true);
                if (groups is null)
                    return false;
                foreach (PdfTypeBase group in groups)
                {
                    var dictionary = group.As<PdfTypeDictionary>(true);
                    if (dictionary is null || !HasDefaultUsage(dictionary))
                        return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// True when a group has no usage entry, or when every usage category is either ignored or
    /// keeps its state at the same name the base state must have.
    /// </summary>
    private static bool HasDefaultUsage(PdfTypeDictionary group)
    {
        if (!group.ContainsKey(ProtectedStrings.Get(2001326556)))
            return true;
        var usage = group[ProtectedStrings.Get(2001326556)].As<PdfTypeDictionary>(true);
        if (usage is null)
            return false;

        foreach (string category in usage.Keys)
        {
            // Each of three categories maps to the key that holds its state; any other category
            // gives null.
            string? stateKey = category == ProtectedStrings.Get(2001326544) ? ProtectedStrings.Get(2001326348)
                : category == ProtectedStrings.Get(2001326373) ? ProtectedStrings.Get(2001326364)
                : category == ProtectedStrings.Get(2001326393) ? ProtectedStrings.Get(2001326447)
                : null;
            if (stateKey == null)
            {
                // Two other categories are ignored; every unknown category makes the group
                // non-default.
                if (category == ProtectedStrings.Get(2001326457) || category == ProtectedStrings.Get(2001326411))
                    continue;
                return false;
            }

            var settings = usage[category].As<PdfTypeDictionary>(true);
            if (settings is null)
                return false;
            // A missing state key counts as default; a present key must carry the accepted name.
            if (settings.ContainsKey(stateKey)
                && settings[stateKey].As<PdfTypeName>(true)?.Value != ProtectedStrings.Get(2001326567))
                return false;
        }
        return true;
    }

    // Clears document information DevExpress cannot carry into PDF/A and removes the
    // file attachments; the source bytes are kept when nothing had to change.
    private static MemoryStream NormalizeMetadata(byte[] source, List<string> caveats, bool clearCreator, bool clearProducer)
    {
        try
        {
            using var input = new MemoryStream(source);
            using var processor = new PdfDocumentProcessor();
            processor.LoadDocument(input, true);
            var document = processor.Document;

            // Changes are tracked so that the original bytes pass through untouched when nothing
            // needed editing.
            var changed = document.CustomProperties.Count > 0;
            document.CustomProperties.Clear();
            // Empty strings are replaced by null; non-empty values are kept.
            if (document.Author == string.Empty)
            {
                document.Author = null;
                changed = true;
            }
            if (document.Title == string.Empty)
            {
                document.Title = null;
                changed = true;
            }
            if (document.Subject == string.Empty)
            {
                document.Subject = null;
                changed = true;
            }
            if (document.Keywords == string.Empty)
            {
                document.Keywords = null;
                changed = true;
            }
            if (clearCreator && !string.IsNullOrEmpty(document.Creator))
            {
                document.Creator = null;
                changed = true;
            }
            if (clearProducer && !string.IsNullOrEmpty(document.Producer))
            {
                document.Producer = null;
                changed = true;
            }

            // The list is copied first because DeleteAttachment changes the collection being
            // enumerated.
            var attachments = document.FileAttachments?.ToList() ?? new List<PdfFileAttachment>();
            foreach (var attachment in attachments)
                processor.DeleteAttachment(attachment);
            if (attachments.Count > 0)
            {
                changed = true;
                caveats.Add($"{attachments.Count}{ProtectedStrings.Get(2001326421)}");
            }

            // Both fallbacks return a new stream over the given bytes, so the caller can always
            // dispose the result.
            if (!changed)
                return new MemoryStream(source);

            var output = new MemoryStream();
            processor.SaveDocument(output);
            // Rewound so that PdfDocumentConverter reads from the start.
            output.Position = 0;
            return output;
        }
        catch
        {
            return new MemoryStream(source);
        }
    }

    /// <summary>
    /// Builds a five-object one-page PDF with text placed between two fixed pieces of its content
    /// stream. SelfCheck uses it for the last two cases.
    /// </summary>
    internal static byte[] SinglePagePdf(string text)
        => BuildPdf(new[]
        {
            ProtectedStrings.Get(2001325808),
            ProtectedStrings.Get(2001328819),
            ProtectedStrings.Get(2001325584),
            StreamObject(ProtectedStrings.Get(2001325973) + text + ProtectedStrings.Get(2001326027), string.Empty),
            ProtectedStrings.Get(2001325866),
        });

    /// <summary>
    /// Reads two bytes as a big-endian value from 0 to 65535. For example, 0x01 followed by 0x02
    /// gives 258.
    /// </summary>
    internal static int ReadBigEndianUInt16(byte[] data, int offset)
        => data[offset] << 8 | data[offset + 1];

    /// <summary>
    /// The result of PrepareSource. Bytes is always set; the other fields default to null or false
    /// when nothing was prepared.
    /// </summary>
    private sealed class PreparedSource
    {
        public required byte[] Bytes;
        /// <summary>
        /// Non-null only when optional content could not be removed without changing rendering.
        /// </summary>
        public string? Error;
        public bool CreatorMissing;
        public bool ProducerMissing;
        /// <summary>
        /// True only when this round embedded the substitute font into at least one font.
        /// </summary>
        public bool FontSubstituted;
    }
}
