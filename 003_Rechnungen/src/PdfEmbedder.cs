/*
 * Builds a PDF that carries ZUGFeRD invoice data, and reads that data and the seller back out of
 * existing files. Embed has two paths. The ZugferdPdf engine lets the ZUGFeRD library write the
 * target directly. Otherwise the source is converted to PDF/A-3b in a temp file, the CII XML is
 * attached with DevExpress, saved to a ".tmp" sibling and moved onto the target. SellerFromFile
 * loads a descriptor from XML or from a PDF's embedded data via TryLoadEmbedded, and SellerFrom
 * maps it into a SellerConfig.
 */
using DevExpress.Pdf;
using s2industries.ZUGFeRD;
using s2industries.ZUGFeRD.PDF;

namespace InvoiceCore;

/// <summary>PDF-Erstellung: ZUGFeRD-Daten in PDF/A-3b einbetten, eingebettete Daten und Absender auslesen.</summary>
public static class PdfEmbedder
{
    /// <summary>Textkopf der Rückmeldung, wenn die Rechnung nicht als PDF/A-3b zustandekommt.</summary>
    public const string FailureLead = "Die Rechnung ließ sich nicht in PDF/A-3 umwandeln: ";

    /// <summary>
    /// The ZugferdPdf path returns false in the same position where a successful DevExpress path
    /// returns true, and returns no notes.
    /// </summary>
    public static EmbedResult Embed(
        string sourcePdf, InvoiceDescriptor descriptor, Profile profile,
        string targetPdf, EmbedEngine engine = EmbedEngine.DevExpress)
    {
        // GetFullPath makes sure a bare file name still yields a folder, since GetDirectoryName of
        // "a.pdf" is empty and CreateDirectory rejects that.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetPdf))!);
        if (engine == EmbedEngine.ZugferdPdf)
        {
            InvoicePdfProcessor.SaveToPdf(
                targetPdf, ZUGFeRDVersion.Version23, profile, ZUGFeRDFormats.CII,
                sourcePdf, descriptor);
            return new EmbedResult(engine, false, targetPdf, null, string.Empty);
        }

        // The XML is built before the try block, so a mapping error throws before any temp file
        // exists.
        var xml = ZugferdMapper.ToXml(descriptor, profile);
        // A GUID name keeps concurrent calls from sharing one converted file in the temp folder.
        var converted = Path.Combine(Path.GetTempPath(),
            $"axp-rechnung-pdfa-{Guid.NewGuid():N}.pdf");
        // Saving beside the target and then moving means an existing target is replaced only once
        // the DevExpress save has finished.
        var document = targetPdf + ".tmp";
        try
        {
            var outcome = PdfAConversion.ConvertToPdfA3b(sourcePdf, converted);
            // On failure nothing is written to the target. The message uses Details when it has
            // text, otherwise Status plus a period.
            if (!outcome.IsPdfA)
                return new EmbedResult(engine, false, targetPdf,
                    outcome.Details.Length > 0
                        ? FailureLead + outcome.Details
                        : FailureLead + outcome.Status + ".", string.Empty);
            using (var processor = new PdfDocumentProcessor())
            {
                processor.LoadDocument(converted);
                processor.Document.AttachZugferdInvoice(xml, PdfZugferdVersion.Version23,
                    MapConformance(profile));
                processor.SaveDocument(document);
            }
            File.Move(document, targetPdf, overwrite: true);
            // Notes and Details are joined and trimmed, so an empty pair gives an empty string.
            return new EmbedResult(engine, true, targetPdf, null,
                (outcome.Notes + " " + outcome.Details).Trim());
        }
        finally
        {
            // Both temp files are removed on every exit, including exceptions. Delete errors are
            // swallowed so they cannot replace the real result or exception. After a successful
            // move the ".tmp" file is already gone.
            try { if (File.Exists(converted)) File.Delete(converted); } catch { }
            try { if (File.Exists(document)) File.Delete(document); } catch { }
        }
    }

    /// <summary>ZUGFeRD-Konformitätsstufe der PDF/A-3b-Ausgabe zum ZUGFeRD-Profil.</summary>
    private static PdfZugferdConformanceLevel MapConformance(Profile p) => p switch
    {
        Profile.Minimum => PdfZugferdConformanceLevel.Minimum,
        Profile.BasicWL => PdfZugferdConformanceLevel.BasicWL,
        Profile.EN16931 => PdfZugferdConformanceLevel.EN16931,
        Profile.Extended => PdfZugferdConformanceLevel.Extended,
        Profile.XRechnung => PdfZugferdConformanceLevel.XRechnung,
        _ => PdfZugferdConformanceLevel.Basic
    };

    /// <summary>Eingebettete ZUGFeRD-Daten einer PDF; <c>null</c> bei Fehler → <c>error</c>.</summary>
    public static InvoiceDescriptor? TryLoadEmbedded(string pdf, out string? error)
    {
        error = null;
        // Any exception from the library becomes a null result with its message in error.
        try { return InvoicePdfProcessor.LoadFromPdf(pdf); }
        catch (Exception e) { error = e.Message; return null; }
    }

    /// <summary>Liest die Absenderdaten aus einer XML-Datei oder aus den eingebetteten
    /// ZUGFeRD-Daten einer PDF; <c>null</c>, wenn weder der Absender noch die Daten lesbar sind.</summary>
    public static SellerConfig? SellerFromFile(string path)
    {
        // The choice rests only on the extension, compared case-insensitively; every other file is
        // treated as a PDF.
        if (path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
        {
            // An unreadable XML file yields null, and the exception text is discarded.
            try { return SellerFrom(InvoiceDescriptor.Load(path)); }
            catch { return null; }
        }
        // A failed PDF load passes null, which SellerFrom turns into null.
        return SellerFrom(TryLoadEmbedded(path, out _));
    }

    /// <summary>Absenderdaten aus einer Eingangsrechnung; null wenn nicht lesbar.</summary>
    public static SellerConfig? SellerFrom(InvoiceDescriptor? d)
    {
        // Either a missing descriptor or a missing seller party gives null.
        if (d?.Seller == null) return null;
        // Only the first creditor bank account is used.
        var bank = d.CreditorBankAccounts.FirstOrDefault();
        // Missing values fall back in order. VatId prefers a VA-scheme registration, then any
        // first registration, then empty. Contact name and account holder fall back to the seller
        // name, the electronic address to the contact email, and the country to "DE".
        return new SellerConfig
        {
            Name = d.Seller.Name ?? string.Empty,
            Street = d.Seller.Street ?? string.Empty,
            Postcode = d.Seller.Postcode ?? string.Empty,
            City = d.Seller.City ?? string.Empty,
            Country = d.Seller.Country?.ToString() ?? "DE",
            VatId = d.SellerTaxRegistration
                        .FirstOrDefault(t => t.SchemeID == TaxRegistrationSchemeID.VA)?.No
                    ?? d.SellerTaxRegistration.FirstOrDefault()?.No ?? string.Empty,
            ContactName = d.SellerContact?.Name ?? d.Seller.Name ?? string.Empty,
            ContactPhone = d.SellerContact?.PhoneNo ?? string.Empty,
            ContactEmail = d.SellerContact?.EmailAddress ?? string.Empty,
            ElectronicAddress = d.SellerElectronicAddress?.Address ?? d.SellerContact?.EmailAddress
                                ?? string.Empty,
            Iban = bank?.IBAN ?? string.Empty,
            Bic = bank?.BIC ?? string.Empty,
            BankName = bank?.BankName ?? string.Empty,
            AccountHolder = bank?.Name ?? d.Seller.Name ?? string.Empty
        };
    }
}
