/*
 * Turns invoice XML into a visual receipt PDF and opens it in the system's default viewer.
 * ShowFileAsync reads the XML from an invoice file on a background thread and passes it to
 * ShowAsync. ShowAsync removes old output folders, writes the PDF into a new GUID-named folder,
 * and launches it. Failures end in an info dialog on the owner window, and caught exceptions are
 * also logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Controls;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Views;
using PrisaRel;

namespace AutomaticZugferdGenerator.Services;

public static class VisualReceiptViewer
{
    private static string TempFolder => ViewTemp.Folder("VisualReceipt");

    public static async Task ShowFileAsync(Window owner, string invoicePath, string leftText)
    {
        var title = UIStrings.Get("Visual.Title");
        if (!File.Exists(invoicePath))
        {
            await MessageDialog.ShowInfoAsync(owner, title, UIStrings.Format("Visual.MissingFile", invoicePath));
            return;
        }

        // A null result covers both a failed read and a read that found nothing, and both show the
        // same NoInvoice message.
        byte[]? xml = null;
        try
        {
            xml = await Task.Run(() =>
            {
                PdfEngine.Initialize();
                return InvoiceCore.VisualReceipt.ReadInvoiceXml(invoicePath, out _);
            });
        }
        catch (Exception exception)
        {
            ErrorLog.Write("VisualReceipt read " + invoicePath, exception);
        }

        if (xml is null)
        {
            await MessageDialog.ShowInfoAsync(owner, title, UIStrings.Get("Visual.NoInvoice"));
            return;
        }

        await ShowAsync(owner, xml, leftText, Path.GetFileNameWithoutExtension(invoicePath));
    }

    public static async Task ShowAsync(Window owner, byte[] xml, string leftText, string baseName)
    {
        var title = UIStrings.Get("Visual.Title");
        var path = string.Empty;
        var error = string.Empty;
        bool ok;
        try
        {
            CleanUpOldFiles();
            // Each call gets its own folder, so the PDF can keep the invoice's base name without
            // colliding with earlier outputs of the same name.
            var temp = Path.Combine(TempFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(temp);
            path = Path.Combine(temp, baseName + ".pdf");
            // On false, TryCreate's out parameter carries the error text shown in the CreateFailed
            // dialog.
            ok = await Task.Run(() => InvoiceCore.VisualReceipt.TryCreate(xml, path, leftText, out error));
        }
        catch (Exception exception)
        {
            ok = false;
            error = exception.Message;
            ErrorLog.Write("VisualReceipt ShowAsync", exception);
        }

        if (!ok)
        {
            await MessageDialog.ShowInfoAsync(owner, title, UIStrings.Format("Visual.CreateFailed", error));
            return;
        }

        try
        {
            // UseShellExecute lets the operating system open the .pdf with its associated
            // application.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch (Exception exception)
        {
            ErrorLog.Write("VisualReceipt open " + path, exception);
            await MessageDialog.ShowInfoAsync(owner, title, UIStrings.Format("Visual.OpenFailed", path));
        }
    }

    private static void CleanUpOldFiles()
    {
        // Exceptions are swallowed so that cleanup never stops a new receipt from being created.
        try
        {
            if (!Directory.Exists(TempFolder))
                return;
            foreach (var dir in Directory.GetDirectories(TempFolder))
            {
                // Only folders named in the GUID "N" format (32 hex digits, no dashes) are
                // deleted, so other entries in the folder are left alone.
                if (!Guid.TryParseExact(Path.GetFileName(dir), "N", out _))
                    continue;
                // A folder created 23 hours ago is newer than UtcNow minus one day, so it is kept
                // until a later call.
                if (Directory.GetCreationTimeUtc(dir) > DateTime.UtcNow.AddDays(-1))
                    continue;
                try
                {
                    Directory.Delete(dir, recursive: true);
                }
                catch
                {
                }
            }
        }
        catch
        {
        }
    }
}
