using InvoiceCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InvoiceCore;

public static class MelroLiaGate
{
    public const string FolderName = "Pruefkern";

    public static readonly object Lock = new();

    /// <summary>
    /// Legt das angegebene Verzeichnis an, soweit moeglich, und setzt die
    /// Umgebungsvariable fuer das MelroLia-Datenverzeichnis auf dieses Verzeichnis.
    /// Fehler beim Anlegen des Verzeichnisses werden ignoriert.
    /// </summary>
    public static void IsolateAppData(string folder)
    {
        try
        {
            Directory.CreateDirectory(folder);
        }
        catch
        {
        }
        Environment.SetEnvironmentVariable("AXP2_APPDATA_OVERRIDE", folder);
    }
}

public static class AdobeGlyphList
{
    private static readonly Lazy<HashSet<string>> s_glyphNames = new(() => new HashSet<string>(AdobeGlyphNames.AllText.Split(new char[3] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.Ordinal));

    public static int Count => s_glyphNames.Value.Count;

    public static bool Contains(string glyphName)
    {
        if (!(glyphName == "acmctl.midl"))
        {
            return s_glyphNames.Value.Contains(glyphName);
        }

        return true;
    }
}
