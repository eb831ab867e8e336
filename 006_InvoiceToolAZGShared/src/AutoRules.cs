using InvoiceCore;
using InvoiceRecognition;

namespace PrisaRel;

/// <summary>
/// Auto-detection workflow: pick a few sample invoices, build a profile from them,
/// and report how well the result fits the samples.
/// </summary>
public static class AutoRules
{
    /// <summary>Choose up to <paramref name="max"/> samples evenly spread across
    /// the PDF list - the first, the last, and the middle ones.</summary>
    public static List<string> SelectSamples(IReadOnlyList<string> pdfs, int max = 6)
    {
        var n = Math.Min(max, pdfs.Count);
        // An empty list or a non-positive max yields no samples.
        if (n <= 0)
            return [];
        // Spreads n indices evenly over 0..Count-1 and rounds them; for example, 10 PDFs with n=4
        // gives indices 0, 3, 6, 9. With n==1 only the first PDF is taken, which avoids dividing
        // by zero. Distinct drops repeated paths.
        return Enumerable.Range(0, n)
            .Select(i => pdfs[n == 1 ? 0 : (int)Math.Round((double)(i * (pdfs.Count - 1)) / (n - 1))])
            .Distinct()
            .ToList();
    }

    /// <summary>Analyse the samples and build a profile.</summary>
    /// <param name="name">Profile name.</param>
    /// <param name="samplePdfs">PDFs to learn the layout from.</param>
    /// <param name="seller">Seller fields.</param>
    /// <param name="baseProfile">Existing profile to start from.</param>
    /// <param name="analyzer">Analyser to use for all samples; null = a fresh <see cref="PdfAnalyzer"/>.</param>
    public static BuildResult Build(string name, IReadOnlyList<string> samplePdfs, SellerConfig seller, ExtractionRules? baseProfile, PdfAnalyzer? analyzer = null)
    {
        // One analyser instance serves every sample.
        analyzer ??= new PdfAnalyzer();
        var docs = samplePdfs.Select(p => analyzer.Analyze(p)).ToList();
        var builder = new RulesBuilder();
        var rules = builder.Build(name, docs, seller, baseProfile);
        // Log and the counters are read from the builder after Build has run, so this line must
        // stay after the Build call.
        return new BuildResult(rules, builder.Log, docs, builder.SampleCount, builder.InvoiceNoFound, builder.BuyersComplete);
    }

    /// <summary>Reconstruct the seller from the embedded invoice XML, scanning the samples
    /// for the first PDF that yields one; null if none does.</summary>
    public static SellerConfig? SellerFromEmbeddedXml(IEnumerable<string> pdfs)
    {
        foreach (var p in pdfs)
        {
            var x = PdfEmbedder.TryLoadEmbedded(p, out _);
            var hit = PdfEmbedder.SellerFrom(x);
            if (hit != null)
                return hit;
        }
        return null;
    }

    /// <summary>Result of <see cref="Build"/>: the derived rules, the evidence log, the analysed
    /// samples and the "how many samples matched" counters.</summary>
    public sealed record BuildResult(
        ExtractionRules Rules,
        List<string> Log,
        List<PdfDocument> Samples,
        int SampleCount,
        int InvoiceNoFound,
        int BuyersComplete)
    {
        /// <summary>false for a single sample.</summary>
        public bool SamplesInconsistent => SampleCount >= 2 && (InvoiceNoFound < SampleCount || BuyersComplete < SampleCount);
    }
}
