using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PrisaRel;

/// <summary>Ein zugestellter Datensatz im Ausgegebene-Register.</summary>
public sealed class DeliveredInvoice
{
    public string InvoiceNo { get; set; } = string.Empty;
    public DateTime? InvoiceDate { get; set; }
    public decimal? Gross { get; set; }
    public DateTime Time { get; set; } = DateTime.Now;
    public string File { get; set; } = string.Empty;
    public string OutputPath { get; set; } = string.Empty;
    public string FileHash { get; set; } = string.Empty;
}

/// <summary>Art einer gefundenen Ausgabe-Ähnlichkeit.</summary>
public enum DeliveredMatchKind
{
    /// <summary>Gleiche Datei (SHA-256) – sicher schon einmal ausgegeben.</summary>
    SameFile,

    /// <summary>Gleiche Rechnungsnummer und gleiches Rechnungsdatum und gleicher
    /// Bruttobetrag – derselbe Beleg.</summary>
    SameInvoice,

    /// <summary>Gleiche Rechnungsnummer, aber abweichendes Datum oder abweichender
    /// Betrag – möglicher Fremdbeleg mit zufällig gleicher Nummer.</summary>
    SameNumber
}

/// <summary>Gefundene Ausgabe-Ähnlichkeit inkl. des gespeicherten Datensatzes.</summary>
public sealed record DeliveredMatch(DeliveredMatchKind Kind, DeliveredInvoice Entry);

/// <summary>
/// Registry der zugestellten Rechnungen je Profil (JSONL-Datei im
/// Ausgegebene-Ordner).
/// </summary>
public sealed partial class DeliveredRegistry
{
    private readonly string _root;

    /// <summary>Unterordner im Profilordner, der das Register enthält.</summary>
    public const string FolderName = "Ausgegeben";

    private readonly object _sync = new();

    /// <summary>Pro Profil gecachter Registry-Stand samt Dateistempel, damit die
    /// Datei nicht bei jeder Rechnung komplett neu eingelesen wird.</summary>
    private readonly Dictionary<string, CacheEntry> _cache =
        new(StringComparer.OrdinalIgnoreCase);

    public DeliveredRegistry(string root)
    {
        _root = root;
    }

    private static readonly JsonSerializerOptions Json = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    public string FilePath(string profileId) =>
        Path.Combine(_root, FolderName, profileId + ".jsonl");

    /// <summary>SHA-256 einer Datei (hex).</summary>
    public static string FileHash(string path)
    {
        using var stream = File.OpenRead(path);
        return Convert.ToHexString(SHA256.HashData(stream));
    }

    /// <summary>Normalisierte Rechnungsnummer (Großbuchstaben) für den Vergleich.</summary>
    public static string NormInvoiceNo(string s) =>
        Regex.Replace(s ?? string.Empty, @"[^\p{L}\p{Nd}]", string.Empty).ToUpperInvariant();

    /// <summary>
    /// Befüllt das Register beim erstmaligen Anlegen eines Profils aus der
    /// bestehenden Versandlog-Historie – nur erfolgreiche Einträge des Profils
    /// mit Rechnungsnummer. Bestehende Registerdateien werden nie überschrieben.
    /// </summary>
    public void EnsureSeeded(string profileId, string profileName, ProcessingLog log)
    {
        lock (_sync)
        {
            var path = FilePath(profileId);
            if (File.Exists(path))
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            var sb = new StringBuilder();
            foreach (var e in log.Read(int.MaxValue).Where(e =>
                         e.Outcome == FileOutcome.Delivered && e.Profile == profileName &&
                         NormInvoiceNo(e.InvoiceNo).Length > 0))
            {
                var d = new DeliveredInvoice
                {
                    InvoiceNo = e.InvoiceNo,
                    Gross = e.Gross,
                    Time = e.Time,
                    File = e.File,
                    OutputPath = e.OutputPath ?? string.Empty
                };
                sb.AppendLine(JsonSerializer.Serialize(d, Json));
            }

            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }
    }

    public void Add(string profileId, DeliveredInvoice entry)
    {
        lock (_sync)
        {
            var path = FilePath(profileId);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.AppendAllText(path, JsonSerializer.Serialize(entry, Json) + Environment.NewLine,
                new UTF8Encoding(false));
        }
    }

    /// <summary>Vorhandene Einträge eines Profils (älteste zuerst).</summary>
    public IReadOnlyList<DeliveredInvoice> Read(string profileId)
    {
        lock (_sync)
        {
            var path = FilePath(profileId);
            if (!_cache.TryGetValue(profileId, out var cache))
            {
                _cache[profileId] = cache = new CacheEntry();
            }

            var fi = new FileInfo(path);
            if (!fi.Exists)
            {
                cache.Entries = [];
                cache.Length = -1;
                return cache.Entries;
            }

            if (fi.Length == cache.Length && fi.LastWriteTimeUtc == cache.LastWriteUtc)
            {
                return cache.Entries;
            }

            var list = new List<DeliveredInvoice>();
            foreach (var line in File.ReadLines(path, Encoding.UTF8))
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }

                try
                {
                    var e = JsonSerializer.Deserialize<DeliveredInvoice>(line, Json);
                    if (e != null)
                    {
                        list.Add(e);
                    }
                }
                catch
                {
                    // Beschädigte Zeile überspringen.
                }
            }

            cache.Entries = list;
            cache.Length = fi.Length;
            cache.LastWriteUtc = fi.LastWriteTimeUtc;
            return cache.Entries;
        }
    }

    /// <summary>Gecachter Registry-Stand samt Dateistempel.</summary>
    private sealed class CacheEntry
    {
        public long Length = -1;
        public DateTime LastWriteUtc;
        public List<DeliveredInvoice> Entries = new();
    }

    /// <summary>
    /// Sucht im Register nach der besten Ähnlichkeit zu <paramref name="invoiceNo"/>:
    /// zuerst identische Datei (Hash), dann gleiche Nummer UND gleiches
    /// Datum UND gleiche Bruttosumme (=> derselbe Beleg), zuletzt nur
    /// gleiche Nummer (=> möglicher Fremdbeleg).
    /// </summary>
    public DeliveredMatch? Find(string profileId, string invoiceNo, DateTime? invoiceDate, decimal? gross, string fileHash)
    {
        var entries = Read(profileId);
        if (entries.Count == 0)
        {
            return null;
        }

        var norm = NormInvoiceNo(invoiceNo);
        DeliveredInvoice? sameInvoice = null;
        DeliveredInvoice? sameNumber = null;
        // Neueste Einträge zuerst (Vergleich ohne Zeitanteil, Beträge exakt).
        for (var i = entries.Count - 1; i >= 0; i--)
        {
            var e = entries[i];
            if (fileHash.Length > 0 && string.Equals(e.FileHash, fileHash, StringComparison.OrdinalIgnoreCase))
            {
                return new DeliveredMatch(DeliveredMatchKind.SameFile, e);
            }

            if (norm.Length == 0 || NormInvoiceNo(e.InvoiceNo) != norm)
            {
                continue;
            }

            var sameDate = e.InvoiceDate.HasValue && invoiceDate.HasValue &&
                           e.InvoiceDate.Value.Date == invoiceDate.Value.Date;
            var sameGross = e.Gross.HasValue && gross.HasValue && e.Gross.Value == gross.Value;
            if (sameDate && sameGross)
            {
                sameInvoice ??= e;
            }
            else
            {
                sameNumber ??= e;
            }
        }

        if (sameInvoice != null)
        {
            return new DeliveredMatch(DeliveredMatchKind.SameInvoice, sameInvoice);
        }

        return sameNumber != null ? new DeliveredMatch(DeliveredMatchKind.SameNumber, sameNumber) : null;
    }

    /// <summary>
    /// Begründungstext für eine übersprungene (bereits vorhandene) Rechnung.
    /// </summary>
    public static string Reason(DeliveredMatch match, string invoiceNo, DateTime? invoiceDate, decimal? gross)
    {
        var e = match.Entry;
        var info = $"ausgegeben am {e.Time:dd.MM.yyyy HH:mm} als „{e.File}“";
        string detail;
        switch (match.Kind)
        {
            case DeliveredMatchKind.SameFile:
                detail = NormInvoiceNo(e.InvoiceNo) != NormInvoiceNo(invoiceNo)
                    ? $"Identische Datei bereits {info} – unter der Nummer „{e.InvoiceNo}“{DuplicateNote()}"
                    : $"Rechnungsnummer „{invoiceNo}“ {info} (identische Datei).{DuplicateNote()}";
                break;
            case DeliveredMatchKind.SameInvoice:
                detail = $"Rechnungsnummer „{invoiceNo}“ {info} (gleiches Datum, gleicher Betrag).{DuplicateNote()}";
                break;
            default:
                detail = e.InvoiceDate != null && e.Gross != null && invoiceDate != null && gross != null
                    ? $"Rechnungsnummer „{invoiceNo}“ {info} – dort Datum {e.InvoiceDate:dd.MM.yyyy} / Brutto {e.Gross:N2} € statt {invoiceDate:dd.MM.yyyy} / {gross:N2} €{DuplicateNote()}"
                    : $"Rechnungsnummer „{invoiceNo}“ {info}.{DuplicateNote()}";
                break;
        }

        return detail;
    }

    /// <summary>Hinweis am Ende jeder Dubletten-Begründung: wie die Rechnung trotzdem ausgegeben wird.</summary>
    private static string DuplicateNote() =>
        " Soll sie dennoch erneut ausgegeben werden, im Protokoll „Erneut verarbeiten“ wählen.";
}
