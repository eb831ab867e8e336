using System.Text.RegularExpressions;
using InvoiceCore;
using s2industries.ZUGFeRD;

namespace PrisaRel;

public static class RegressionCheck
{
    private const string Confirmed = "Confirmed";

    /// <summary>
    /// The "Soll" (expected) descriptor for a PDF: an explicit XML in a sibling "Confirmed"
    /// folder, otherwise the PDF's own embedded ZUGFeRD XML.
    /// </summary>
    public static InvoiceDescriptor? LoadExpected(string pdf, IReadOnlyList<string> expectedXmlFiles, out string? sourcePath, out string? error)
    {
        error = null;
        string pdfKey = Norm(Path.GetFileNameWithoutExtension(pdf));
        string? xml = expectedXmlFiles
            .Select(f => (File: f, Key: Norm(Regex.Replace(Path.GetFileNameWithoutExtension(f), @"_[SG]\d", string.Empty))))
            .Where(c => pdfKey.Contains(c.Key, StringComparison.Ordinal))
            .OrderByDescending(c => c.Key.Length)
            .Select(c => c.File)
            .FirstOrDefault();

        if (xml != null)
        {
            sourcePath = xml;
            try { return InvoiceDescriptor.Load(xml); }
            catch (Exception x) { error = "Soll-XML: " + Path.GetFileName(xml) + ": " + x.Message; return null; }
        }
        sourcePath = pdf;
        InvoiceDescriptor? d = PdfEmbedder.TryLoadEmbedded(pdf, out string? e);
        if (d == null) { error = "keine Soll-XML (weder Begleit-XML in „" + Confirmed + "“ noch eingebettet)" + (e == null ? string.Empty : ": " + e); sourcePath = null; }
        return d;
    }

    /// <summary>
    /// The shared PDF evaluation — conversion-quality only: valid, field-correct, values on the
    /// text. PURE: no file writes (LoadExpected's error goes to the log callback) and no machine coupling.
    /// </summary>
    public static ExpectedCheck Evaluate(ConversionResult r, IReadOnlyList<string> expectedXmlFiles, Action<string>? log = null)
    {
        InvoiceDescriptor? expected = LoadExpected(r.PdfPath, expectedXmlFiles, out string? src, out string? xmlWarning);
        if (xmlWarning != null) log?.Invoke(xmlWarning);
        string sollValidation = string.Empty;
        bool sollValid = true;
        List<FieldResult> fields = [];
        List<string> sollNotOnPdf = [];

        if (expected != null && src != null)
        {
            if (src == r.PdfPath)
            {
                log?.Invoke($"Soll: keine separate XML — eingebettete ZUGFeRD-XML des PDF: {expected.InvoiceNo}, " +
                    $"{expected.InvoiceDate:yyyy-MM-dd}, {InvoiceTypeCodes.Code(expected.Type)}, " +
                    $"{expected.TradeLineItems.Count} Pos., Brutto {expected.GrandTotalAmount:0.00}");
            }

            ValidationOutcome v = ValidationBridge.Validate(src, false, 3);
            sollValidation = v.Summary;
            sollValid = !v.IsInvalid;
            if (!sollValid)
            {
                log?.Invoke("Soll NICHT gültig: " + v.Summary + " — " + string.Join(" | ", v.Errors));
            }

            fields = InvoiceComparer.Compare(expected, r.Descriptor);
            foreach (FieldResult f in fields.Where(f => !f.Ok))
            {
                log?.Invoke("  " + f.Field + ": soll " + Short(f.Expected) + " / ist " + Short(f.Actual) + " — Xml≠Pdf");
                if (!TextCheck.ValueOnText(f.Expected, r.NormalizedText))
                {
                    sollNotOnPdf.Add(f.Field + " " + Short(f.Expected) + " — Xml≠Pdf");
                }
            }
            if (sollNotOnPdf.Count > 0)
            {
                log?.Invoke("  Soll nicht auf der PDF: " + string.Join(" | ", sollNotOnPdf));
            }
        }

        bool allFieldsOk = fields.Count > 0 && fields.All(f => f.Ok);
        Outcome outcome =
            r.Rejected ? Outcome.Abgelehnt :
            expected == null ? Outcome.OhneSoll :
            allFieldsOk ? Outcome.GueltigRichtig :
            !sollValid ? Outcome.SollUngueltig :
            sollNotOnPdf.Count > 0 ? Outcome.SollWiderspricht : Outcome.GueltigFalsch;

        return new ExpectedCheck
        {
            Expected = expected,
            ExpectedSource = src,
            SollValidation = sollValidation,
            SollValid = sollValid,
            Fields = fields,
            SollNotOnPdf = sollNotOnPdf,
            Outcome = outcome,
        };
    }

    public static string[] ExpectedXmlFiles(string seriesFolder)
    {
        string sub = Path.Combine(seriesFolder, Confirmed);
        return Directory.Exists(sub) ? Directory.GetFiles(sub, "*.xml") : [];
    }

    /// <summary>
    /// The explicit-Soll path for a PDF — <seriesFolder>\Confirmed\<pdf base>.xml. The single place where
    /// "how is a conversion's explicit Soll stored" is decided: used by the confirm workflow,
    /// the withdraw workflow, and anything that asks "does this conversion have a Soll".
    /// </summary>
    public static string ConfirmedPathFor(string pdf, string seriesFolder) =>
        Path.Combine(seriesFolder, Confirmed, Path.GetFileNameWithoutExtension(pdf) + ".xml");

    /// <summary>
    /// Withdraw an explicit Soll: the invoice's conversions fall back to the PDF's own embedded
    /// XML, or none. Returns false when the conversion was not confirmed in the first place
    /// (no XML, nothing done).
    /// </summary>
    public static bool WithdrawConfirmation(string pdf, string seriesFolder)
    {
        string path = ConfirmedPathFor(pdf, seriesFolder);
        if (!File.Exists(path)) return false;
        File.Delete(path);
        return true;
    }

    /// <summary>
    /// Confirm a conversion's XML as Soll — it is written to
    /// <seriesFolder>\Confirmed\<pdf base>.xml, where the regression reads it from. Returns the path.
    /// </summary>
    public static string ConfirmExpected(ConversionResult r, string seriesFolder)
    {
        string path = ConfirmedPathFor(r.PdfPath, seriesFolder);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, r.Xml);
        return path;
    }

    /// <summary>The outcome text shown everywhere — one spelling for the GUI and the batch logs.</summary>
    public static string OutcomeText(Outcome o) => o switch
    {
        Outcome.GueltigRichtig => "✅ gültig — Felder stimmen",
        Outcome.GueltigFalsch => "⚠ gültig, Felder FALSCH",
        Outcome.Abgelehnt => "✗ Ablehnung (Verweigerung)",
        Outcome.OhneSoll => "— ohne Soll",
        Outcome.SollUngueltig => "⚠ Soll-XML ungültig",
        Outcome.SollWiderspricht => "⚠ Soll widerspricht dem PDF",
        _ => "?",
    };

    private static string Norm(string s) => new([.. s.ToLowerInvariant().Where(char.IsLetterOrDigit)]);

    private static string Short(string s) => s.Length > 60 ? s[..59] + "…" : s;
}
