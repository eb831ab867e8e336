/*
 * Makes the Patagames PDF engine usable once per process by writing the tiny PDF from MinimalPdf
 * to the temp folder and opening it through FileDataProvider under the MelroLiaGate lock. A flag,
 * checked both outside and inside a private lock, keeps concurrent callers from warming up twice.
 * The temp file is deleted whether loading succeeds or throws.
 */
using MelroLia;

using InvoiceCore;

using Patagames.Pdf.Net;

namespace PrisaRel;

/// <summary>
/// Initialisiert die Patagames-PDF-Engine genau einmal für die gesamte Prozesslaufzeit.
/// </summary>
public static class PdfEngine
{
    /// <summary>
    /// Set only after the engine reports initialized; a thrown exception leaves it false so a later
    /// call tries again.
    /// </summary>
    private static bool _done;
    private static readonly object _gate = new();

    /// <summary>
    /// Initialisiert die Patagames-Engine genau einmal je Prozess, indem eine winzige PDF-Datei
    /// geöffnet wird. Bleibt die Engine danach uninitialisiert, wird eine
    /// <see cref="InvalidOperationException"/> ausgelöst.
    /// </summary>
    public static void Initialize()
    {
        if (_done) return;
        lock (_gate)
        {
            // Checked again inside the lock because another thread may have finished
            // initialization while this one waited.
            if (_done) return;
            if (!PdfCommon.IsInitialize)
            {
                var tempPdf = Path.Combine(Path.GetTempPath(), $"axp_pdfengine_warmup_{Guid.NewGuid():N}.pdf");
                PdfDocument? warm;
                string error;

                try
                {
                    File.WriteAllBytes(tempPdf, MinimalPdf());

                    lock (MelroLiaGate.Lock)
                        warm = FileDataProvider.Instance.GetDocument(tempPdf, out error);

                    warm?.Dispose();

                    if (!PdfCommon.IsInitialize)
                        throw new InvalidOperationException(
                            "Patagames-PDF-Engine konnte nicht initialisiert werden: " +
                            (string.IsNullOrEmpty(error) ? "kein Ergebnis" : error));
                }
                finally
                {
                    // Delete failures are swallowed so they never hide the initialization
                    // exception.
                    try { File.Delete(tempPdf); } catch { }
                }
            }
            _done = true;
        }
    }

    /// <summary>Erstellt eine winzige, ausreichend pruefbare PDF-Datei nur fuer die PDF-Engine-Initialisierung.</summary>
    public static byte[] MinimalPdf()
    {
        var body = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Except false /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] >>",
        };

        var pdf = new System.Text.StringBuilder(
            "%PDF-1.1\n%\xE2\xE3\xCF\xD3\n");

        var offsets = new List<int>();

        for (var i = 0; i < body.Length; i++)
        {
            // Records each object's starting byte position, which the xref table must list;
            // counting happens before the object is appended.
            offsets.Add(System.Text.Encoding.ASCII.GetByteCount(pdf.ToString()));
            pdf.Append(i + 1).Append(" 0 obj\n").Append(body[i]).Append("\nendobj\n");
        }

        var xref = System.Text.Encoding.ASCII
            .GetByteCount(pdf.ToString());

        pdf.Append("xref\n0 ").Append(body.Length + 1).Append('\n');
        // Entry for object 0, so with three objects the table and /Size both hold 4 entries.
        pdf.Append("0000000000 65535 f\n");

        foreach (var offset in offsets)
            pdf.Append(offset.ToString("0000000000")).Append(" 00000 n\n");

        pdf.Append("trailer\n<< /Size ")
            .Append(body.Length + 1)
            .Append(" /Root 1 0 R >>\nstartxref\n")
            .Append(xref)
            .Append("\n%%EOF\n");

        return System.Text.Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
