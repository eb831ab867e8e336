/*
 * Builds a printable file from invoice XML and reads stored invoice XML through MelroLia. Both
 * public methods hold MelroLiaGate.Lock for their whole run, so their library calls never
 * interleave.
 */
using System;
using System.IO;
using MelroLia;
using static MelroLia.TaskSettingsPrint;

namespace InvoiceCore;

public static class VisualReceipt
{
    // Erzeugt aus einer Rechnung eine druckbare Darstellung.
    public static bool TryCreate(byte[] xml, string targetPath, string leftColumnText, out string error)
    {
        // The lock spans setting the current invoice and creating the print file, so no other call
        // here can swap the invoice in between.
        lock (MelroLiaGate.Lock)
            return TryCreateCore(xml, targetPath, leftColumnText, out error);
    }

    public static byte[]? ReadInvoiceXml(string path, out string error)
    {
        lock (MelroLiaGate.Lock)
        {
            // Null means the provider failed or had no content; error keeps the provider's
            // message.
            if (FileDataProvider.Instance.TryGetFileData(path, out var data, out error)
                && data?.XMLFileContent is { Length: > 0 } bytes)
                return bytes;
            return null;
        }
    }

    private static bool TryCreateCore(byte[] xml, string targetPath, string leftColumnText, out string error)
    {
        if (!InvoicePropertyReader.Instance.TrySetCurrentInvoice(xml, out error))
            return false;

        var settings = new AdditionalXMLPrintSettings
        {
            LeftColumnText = leftColumnText,
            CenterColumnText = "Rechnung",
            RightColumnText = DateTime.Now.ToString("dd.MM.yyyy HH:mm")
        };

        string? tempPath = null;
        if (!new XMLPrintHelper().TryCreatePrintableXMLFile(settings, out tempPath, out error))
            return false;

        // Copy exceptions propagate uncaught; an existing target is overwritten.
        File.Copy(tempPath, targetPath, overwrite: true);
        // A failed temp delete still returns success.
        try { File.Delete(tempPath); } catch { /* Temp-Cleanup best effort */ }
        return true;
    }
}
