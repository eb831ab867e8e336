namespace InvoiceCore;

/// <summary>
/// Erkennt digitale Signatur (<c>/ByteRange</c>) und Kennwortschutz (<c>/Encrypt</c>) einer PDF
/// anhand ihres Inhalts.
/// </summary>
public static class PdfFileMarkers
{
    /// <summary>
    /// This is a plain byte search on the raw file. A key inside a compressed object stream is
    /// missed, and the same bytes anywhere else count as a hit.
    /// </summary>
    public static bool IsSigned(ReadOnlySpan<byte> pdf) => pdf.IndexOf("/ByteRange"u8) >= 0;

    public static bool IsProtected(ReadOnlySpan<byte> pdf) => pdf.IndexOf("/Encrypt"u8) >= 0;

    /// <summary>Signatur- und Kennwortschutz einer vorhandenen Datei; bei Lesefehler wird beides verneint.</summary>
    public static (bool Signature, bool Protected) Read(string pdfPath)
    {
        try
        {
            var content = File.ReadAllBytes(pdfPath);
            return (IsSigned(content), IsProtected(content));
        }
        catch (IOException)
        {
            return (false, false);
        }
        catch (UnauthorizedAccessException)
        {
            return (false, false);
        }
    }

    /// <summary>Zusatzhinweise für Nutzer, wenn die Ausgabe eine übernommene Signatur nicht mehr deckt oder kein Kennwort trägt.</summary>
    public static List<string> NotesForEmbeddedOutput(string inputPdf)
    {
        var notes = new List<string>();
        var (signed, protect) = Read(inputPdf);
        if (signed)
            notes.Add("Eine vorhandene digitale Signatur wird in der Ausgabe entfernt, da sie ihrerseits auf einer "
                      + "anderen Datei beruht.");
        if (protect)
            notes.Add("Ein Kennwortschutz der Eingabe bleibt in der Ausgabe nicht erhalten.");
        return notes;
    }
}
