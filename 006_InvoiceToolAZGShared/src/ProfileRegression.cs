using InvoiceCore;
using InvoiceRecognition;

namespace PrisaRel;

/// <summary>
/// Läuft ein Profil über seine Beispiel-PDFs und vergleicht die Ergebnisse mit danebenliegenden
/// <c>&lt;pdf&gt;.expected.xml</c>.
///
/// Reine Prüfung: Die Ausgaben des Laufs landen in einem temporären Ordner, der danach wieder gelöscht wird.
/// </summary>
public static class ProfileRegression
{
    /// <summary>
    /// Stempel, an dem sich erkennen läßt, ob ein Profil seit dem letzten Lauf geändert wurde:
    /// Änderungszeit der Regeldatei, Name und Änderungszeit jeder Referenz, Assembly-Version.
    /// </summary>
    public static string Stamp(ProcessingProfile p)
    {
        var parts = new List<string>();
        if (File.Exists(p.ExtractionRulesPath))
        {
            parts.Add(File.GetLastWriteTimeUtc(p.ExtractionRulesPath).Ticks.ToString());
        }
        foreach (var xml in RegressionCheck.ExpectedXmlFiles(p.SampleFolder).OrderBy(x => x))
        {
            parts.Add(Path.GetFileName(xml) + '|' + File.GetLastWriteTimeUtc(xml).Ticks);
        }
        parts.Add(typeof(ProfileRegression).Assembly.GetName().Version?.ToString() ?? string.Empty);
        return string.Join(";", parts);
    }

    public sealed record Result(bool Passed, List<string> Deviations, int Samples, int WithExpected)
    {
        /// <summary>Zusammenfassung des Laufs.</summary>
        public string Summary => WithExpected == 0
            ? $"{Samples} Beispiele, keine mit .expected.xml-Referenz"
            : Passed
                ? $"{WithExpected}/{Samples} Beispiele, alle Referenzen ohne Abweichung"
                : $"{Deviations.Count}/{WithExpected} Beispiele mit Referenz weichen ab";
    }

    /// <summary>
    /// Ein Lauf: jedes Beispiel-PDF des Profils wird mit denselben Regeln verarbeitet und
    /// gegen seine <c>.expected.xml</c> verglichen. Beispiele ohne Referenz werden übersprungen.
    /// </summary>
    public static Result Run(ProcessingProfile p, string workRoot, ExtractionRules? rules = null)
    {
        var baseRules = rules ?? p.LoadExtractionRules();
        var xmlRefs = RegressionCheck.ExpectedXmlFiles(p.SampleFolder);
        var pdfs = Directory.Exists(p.SampleFolder)
            ? Directory.GetFiles(p.SampleFolder, "*.pdf", SearchOption.TopDirectoryOnly).OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToList()
            : new List<string>();

        var profileFolder = Path.Combine(workRoot, p.Id, "analyzer");
        var deviations = new List<string>();
        var withExpected = 0;

        var analyzer = new PdfAnalyzer();
        var options = new ConversionOptions { OutputDirectory = profileFolder, RejectWarnings = p.RejectWarnings, XRechnung = p.OutputFormat == OutputFormat.XRechnung };
        foreach (var pdf in pdfs)
        {
            var name = Path.GetFileName(pdf);
            try
            {
                var result = InvoicePipeline.Process(pdf, baseRules, options, analyzer);
                var check = RegressionCheck.Evaluate(result, xmlRefs, null);
                if (!check.HasExpected)
                {
                    continue;
                }
                withExpected++;
                if (check.Outcome != Outcome.GueltigRichtig)
                {
                    deviations.Add($"{name}: {RegressionCheck.OutcomeText(check.Outcome).Replace(" (nicht verarbeitet)", string.Empty)}: {string.Join("; ", result.RejectionReasons.Concat(check.Fields.Where(f => !f.Ok).Select(f => $"{f.Field}: Referenz {f.Expected}, Lauf {f.Actual}")).Take(5))}");
                }
            }
            catch (Exception ex)
            {
                withExpected++;
                deviations.Add($"{name}: Fehler – {ex.Message}");
            }
        }
        // Die Ausgaben sind nur für den Vergleich da und werden nach dem Lauf entfernt.
        try { if (Directory.Exists(profileFolder)) { Directory.Delete(profileFolder, true); } } catch { }

        return new Result(deviations.Count == 0, deviations, pdfs.Count, withExpected);
    }
}
