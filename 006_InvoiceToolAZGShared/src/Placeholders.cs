using System.Globalization;
using System.Text.RegularExpressions;

namespace PrisaRel;

/// <summary>
/// Replaces placeholders such as <c>$(InvoiceNo)</c> or <c>{InvoiceNo}</c> in task paths, file names and
/// mail texts with values of the current invoice and file. Dates take a format after a colon:
/// <c>$(InvoiceDate:yyyy-MM-dd)</c>.
/// </summary>
public static class Placeholders
{
    public const string PathSeparator = "PathSeparator";
    public const string DateFamilyInvoice = "InvoiceDate";
    public const string DateFamilyProcessed = "ProcessedDate";
    public const string DateFamilyDue = "DueDate";

    /// <summary>Formats offered for the date placeholders.</summary>
    public static readonly string[] DateFormats = { "yyyy-MM-dd", "dd.MM.yyyy", "yyyyMMdd", "yyyy-MM", "yyyy", "MM", "dd" };

    /// <summary>Placeholders by group, as the placeholder menu offers them.</summary>
    public static readonly (string Group, string[] Tokens)[] Catalog =
    {
        ("Invoice", new[] { "InvoiceNo", DateFamilyInvoice, DateFamilyDue, "GrossAmount", "NetAmount", "Currency", "OrderNo", "BuyerReference" }),
        ("Buyer", new[] { "BuyerName", "BuyerId", "BuyerStreet", "BuyerPostcode", "BuyerCity", "BuyerCountryCode", "BuyerEmail" }),
        ("Seller", new[] { "SellerName" }),
        ("File", new[] { "FileName", "OriginalFileName", "ProfileName", DateFamilyProcessed, "FullYear", "Month", "Day", PathSeparator }),
    };

    private static readonly Regex Token = new(@"\$\((?<name>\w+)(?::(?<fmt>[^)]*))?\)|\{(?<name>\w+)(?::(?<fmt>[^}]*))?\}", RegexOptions.Compiled);

    /// <summary>Text to insert for a date placeholder in the given format.</summary>
    public static string ExpandDateFormat(string format, string family) => "$(" + family + ":" + format + ")";

    public static string Resolve(string? template, PlaceholderContext ctx) => Resolve(template, ctx, out _);

    /// <summary>Resolves all placeholders; unknown ones stay as written and are listed in <paramref name="unknown"/>.</summary>
    public static string Resolve(string? template, PlaceholderContext ctx, out List<string> unknown)
    {
        var missing = new List<string>();
        unknown = missing;
        if (string.IsNullOrEmpty(template)) return string.Empty;
        return Token.Replace(template, m =>
        {
            string? value = Value(m.Groups["name"].Value, m.Groups["fmt"].Success ? m.Groups["fmt"].Value : null, ctx);
            if (value == null)
            {
                missing.Add(m.Groups["name"].Value);
                return m.Value;
            }
            return value;
        });
    }

    private static string? Value(string name, string? format, PlaceholderContext ctx)
    {
        var inv = ctx.Invoice;
        CultureInfo culture = ctx.Culture;
        string Date(DateTime? d) => d is { } v ? v.ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd" : format, culture) : string.Empty;
        string Amount(decimal? a) => a is { } v ? v.ToString("0.00", culture) : string.Empty;

        switch (name.ToLowerInvariant())
        {
            case "invoiceno": return inv?.InvoiceNo ?? string.Empty;
            case "invoicedate": { DateTime? d = inv?.InvoiceDate; return Date(d); }
            case "duedate":
                return Date(inv?.GetTradePaymentTerms().Select(t => t.DueDate).FirstOrDefault(d => d != null));
            case "processeddate": return Date(ctx.ProcessedDate);
            case "grossamount": { decimal? a = inv?.GrandTotalAmount; return Amount(a); }
            case "netamount": { decimal? a = inv?.TaxBasisAmount; return Amount(a); }
            case "currency": return Convert.ToString(inv?.Currency, CultureInfo.InvariantCulture) ?? string.Empty;
            case "orderno": return inv?.OrderNo ?? string.Empty;
            case "buyerreference": return inv?.ReferenceOrderNo ?? string.Empty;
            case "buyername": return inv?.Buyer?.Name ?? string.Empty;
            case "buyerid": return inv?.Buyer?.ID?.ID ?? string.Empty;
            case "buyerstreet": return inv?.Buyer?.Street ?? string.Empty;
            case "buyerpostcode": return inv?.Buyer?.Postcode ?? string.Empty;
            case "buyercity": return inv?.Buyer?.City ?? string.Empty;
            case "buyercountrycode": return Convert.ToString(inv?.Buyer?.Country, CultureInfo.InvariantCulture) ?? string.Empty;
            case "buyeremail":
                return inv?.BuyerElectronicAddress?.Address is { Length: > 0 } mail ? mail : inv?.BuyerContact?.EmailAddress ?? string.Empty;
            case "sellername": return inv?.Seller?.Name ?? string.Empty;
            case "filename": return Path.GetFileNameWithoutExtension(ctx.FilePath);
            case "originalfilename": return Path.GetFileNameWithoutExtension(ctx.OriginalFileName);
            case "profilename": case "profile": return ctx.ProfileName;
            case "fullyear": return ctx.ProcessedDate.ToString("yyyy", culture);
            case "month": return ctx.ProcessedDate.ToString("MM", culture);
            case "day": return ctx.ProcessedDate.ToString("dd", culture);
            case "pathseparator": return Path.DirectorySeparatorChar.ToString();
            default: return null;
        }
    }

    private static readonly char[] InvalidNameChars = "<>:\"/\\|?*".ToCharArray();

    /// <summary>Makes a resolved text usable as a file name (no path separators or reserved characters).</summary>
    public static string SanitizeFileName(string name)
    {
        if (string.IsNullOrEmpty(name)) return string.Empty;
        var chars = name.Select(c => c < ' ' || InvalidNameChars.Contains(c) ? '_' : c).ToArray();
        return new string(chars).Trim().TrimEnd('.', ' ');
    }

    /// <summary>Sanitizes each folder of a resolved path; separators and a drive or root stay.</summary>
    public static string SanitizeFolderPath(string path)
    {
        if (string.IsNullOrEmpty(path)) return string.Empty;
        string root = Path.GetPathRoot(path) ?? string.Empty;
        if (root.Length == 0 && path.Length >= 2 && path[1] == ':') root = path[..2];
        var parts = path[root.Length..].Split('/', '\\')
            .Select(SanitizeFileName).Where(p => p.Length > 0);
        return root + string.Join(Path.DirectorySeparatorChar, parts);
    }
}
