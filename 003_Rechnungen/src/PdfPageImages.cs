/*
 * Decides whether two PDF byte arrays look alike by rendering each page and reducing it to the
 * average grey values of 8×8 pixel cells. SameImage and Difference both load the two documents
 * under the shared MelroLiaGate.Lock, require equal page counts and equal cell grids, then compare
 * the arrays that Render returns. SameImage tolerates 2 grey levels per cell and can render in
 * print mode. Difference always renders in screen mode, applies count- and sum-based thresholds,
 * and returns a German message for the first page that differs.
 */
using Patagames.Pdf.Net;

namespace InvoiceCore;

/// <summary>
/// Vergleicht zwei PDF-Fassungen ohne Text auszulesen: Ob die zweite sichtbar von der ersten
/// abweicht.
/// </summary>
public static class PdfPageImages
{
    /// <summary>
    /// Edge length in pixels of a square cell; Render averages Grid × Grid pixels into one byte and
    /// makes every bitmap at least this wide and high, so each page yields at least one cell.
    /// </summary>
    private const int Grid = 8;

    /// <summary>Gleichheit der gerenderten Seiten (Graustufen in 8×8-Zellen).</summary>
    public static bool SameImage(byte[] original, byte[] changed, bool printing)
    {
        // An uninitialized library yields false, so callers see this case as a difference.
        if (!PdfCommon.IsInitialize) return false;
        lock (MelroLiaGate.Lock)
        {
            using var before = PdfDocument.Load(original);
            using var after = PdfDocument.Load(changed);
            // A different page count ends the comparison before any page is rendered.
            if (before.Pages.Count != after.Pages.Count) return false;
            for (var pageIndex = 0; pageIndex < before.Pages.Count; pageIndex++)
            {
                var pageA = Render(before, pageIndex, printing, out var wA, out var hA);
                var pageB = Render(after, pageIndex, printing, out var wB, out var hB);
                // Unequal cell grids cannot be compared cell by cell, so they count as unequal.
                if (wA != wB || hA != hB) return false;
                // A single cell off by more than 2 grey levels fails the whole comparison.
                for (var i = 0; i < pageA.Length; i++)
                    if (Math.Abs(pageA[i] - pageB[i]) > 2) return false;
            }
        }
        return true;
    }

    /// <summary>Beschreibung der ersten sichtbaren Abweichung zwischen zwei PDF-Fassungen;
    /// <c>null</c>, wenn keine gefunden wurde oder die Bibliothek nicht initialisiert ist.</summary>
    public static string? Difference(byte[] original, byte[] converted)
    {
        if (!PdfCommon.IsInitialize) return null;
        lock (MelroLiaGate.Lock)
        {
            using var before = PdfDocument.Load(original);
            using var after = PdfDocument.Load(converted);
            if (before.Pages.Count != after.Pages.Count)
                return "Der Seitenstand des Arbeitsstands stimmt nicht mehr "
                       + "mit dem der unveränderten Eingabe überein.";
            for (var pageIndex = 0; pageIndex < before.Pages.Count; pageIndex++)
            {
                var pageA = Render(before, pageIndex, false, out var wA, out var hA);
                var pageB = Render(after, pageIndex, false, out var wB, out var hB);
                if (wA != wB || hA != hB)
                    return $"Der Seitenrahmen von Seite {pageIndex + 1} wurde geändert.";
                // Per page, changed and deviation sum the darkness (255 minus grey) of the two
                // versions. ink counts cells below 250 in either version, and deviated counts
                // cells that differ by more than 24. newlyDark and lostDark count cells below 225
                // in one version and at least 250 in the other.
                var changed = 0L;
                var deviation = 0L;
                var ink = 0;
                var deviated = 0;
                var newlyDark = 0;
                var lostDark = 0;
                for (var i = 0; i < pageA.Length; i++)
                {
                    var is_ = pageA[i];
                    var should = pageB[i];
                    changed += 255 - is_;
                    deviation += 255 - should;
                    if (is_ < 250 || should < 250) ink++;
                    if (Math.Abs(is_ - should) > 24) deviated++;
                    if (is_ < 225 && should >= 250) newlyDark++;
                    if (should < 225 && is_ >= 250) lostDark++;
                }
                // The allowance grows with the inked area; for example, 1000 inked cells give 3 +
                // 5 = 8.
                var darkened = 3 + ink / 200;
                // && binds tighter than ||. A page differs when either dark count exceeds the
                // allowance, or when total darkness differs by more than 4 × 255 and by more than
                // a twentieth of the larger total. It also differs when deviated cells exceed the
                // allowance and exceed 15 % of ink; with ink 1000, that means more than 150.
                if (newlyDark > darkened || lostDark > darkened
                    || Math.Abs(changed - deviation) > 4 * 255
                    && Math.Abs(changed - deviation) * 20 > Math.Max(changed, deviation)
                    || deviated > darkened && deviated * 100 > ink * 15)
                    return $"Auf Seite {pageIndex + 1} weicht die Darstellung ab.";
            }
        }
        return null;
    }

    /// <summary>Graustufenwerte einer Seite in 8×8-Pixel-Zellen, gerendert mit höchstens 2000 px längster Kante.</summary>
    private static byte[] Render(
        PdfDocument document, int index, bool printing, out int cell, out int rows)
    {
        using var page = document.Pages[index];
        // A longest edge above 2000 is scaled down to 2000, while smaller pages keep scale 1.
        // Math.Max(1, …) keeps the divisor from being zero.
        var scale = Math.Min(1d, 2000d / Math.Max(1d, Math.Max(page.Width, page.Height)));
        var width = Math.Max(Grid, (int)Math.Round(page.Width * scale));
        var height = Math.Max(Grid, (int)Math.Round(page.Height * scale));
        using var bitmap = new PdfBitmap(width, height, true);
        // The bitmap starts white, so areas the page leaves unpainted read as 255.
        bitmap.FillRect(0, 0, width, height, Patagames.Pdf.FS_COLOR.White);
        page.RenderEx(
            bitmap, 0, 0, width, height, Patagames.Pdf.Enums.PageRotate.Normal,
            printing
                ? Patagames.Pdf.Enums.RenderFlags.FPDF_PRINTING | Patagames.Pdf.Enums.RenderFlags.FPDF_ANNOT
                : Patagames.Pdf.Enums.RenderFlags.FPDF_ANNOT);
        // Pixels that do not fill a whole cell are dropped; a 2000 × 667 bitmap gives 250 × 83
        // cells and ignores its last 3 pixel rows.
        cell = width / Grid;
        rows = height / Grid;
        var origin = new int[cell * rows];
        // Each row holds 4 bytes per pixel, and the first three are averaged as grey. Rows are
        // addressed through Stride rather than width × 4.
        var line = new byte[width * 4];
        for (var y = 0; y < rows * Grid; y++)
        {
            System.Runtime.InteropServices.Marshal.Copy(
                bitmap.Buffer + y * bitmap.Stride, line, 0, line.Length);
            var target = y / Grid * cell;
            for (var x = 0; x < cell * Grid; x++)
                origin[target + x / Grid] += (line[x * 4] + line[x * 4 + 1] + line[x * 4 + 2]) / 3;
        }
        var output = new byte[origin.Length];
        for (var i = 0; i < origin.Length; i++)
            output[i] = (byte)(origin[i] / (Grid * Grid));
        return output;
    }
}
