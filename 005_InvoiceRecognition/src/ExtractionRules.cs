using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

using System.Linq;
using InvoiceCore;

namespace InvoiceRecognition;

/// <summary>
/// The user-editable extraction rules of one seller ("Extrahierungsregeln.json").
/// </summary>
public sealed class ExtractionRules
{
    /// <summary>
    /// The file name the rules live under in the sample folder.
    /// </summary>
    public const string FileName = "Extrahierungsregeln.json";

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
        PropertyNameCaseInsensitive = true,
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
    };

    private static readonly JsonSerializerOptions JsonWriteOptions = new(JsonOptions)
    {
        WriteIndented = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    /// <summary>
    /// The name of the rules.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The seller to extract for.
    /// </summary>
    public SellerConfig Seller { get; set; } = new();

    /// <summary>
    /// The number format of the amounts on the documents.
    /// </summary>
    public string NumberFormat { get; set; } = "de";

    /// <summary>
    /// The pages of a multi-page PDF that hold the invoice.
    /// </summary>
    public List<int> InvoicePages { get; set; } = new();

    /// <summary>
    /// Field rules, keyed by the field name used in the recognition.
    /// </summary>
    public Dictionary<string, LabelRule> Fields { get; set; } = new();

    /// <summary>
    /// The rule of the payment terms.
    /// </summary>
    public LabelRule? PaymentTerms { get; set; }

    /// <summary>
    /// The rule of the period a lease, subscription or service covers.
    /// </summary>
    public LabelRule? Period { get; set; }

    /// <summary>
    /// Rectangle rules per field.
    /// </summary>
    public Dictionary<string, RegionRule> Regions { get; set; } = new();

    /// <summary>
    /// Where the buyer address sits when the invoice has a buyer box.
    /// </summary>
    public BuyerRules Buyer { get; set; } = new();

    /// <summary>
    /// The table of the invoice contents.
    /// </summary>
    public TableRules Table { get; set; } = new();

    /// <summary>
    /// The net / VAT / gross summary at the invoice end.
    /// </summary>
    public TotalsRules Totals { get; set; } = new();

    /// <summary>
    /// The table of already paid parts ("previous payments" of partial invoices).
    /// </summary>
    public PreviousPaymentsRules PreviousPayments { get; set; } = new();

    /// <summary>
    /// The unit words of the documents and what they stand for.
    /// </summary>
    public Dictionary<string, string> Units { get; set; } = new();

    /// <summary>
    /// The default VAT rate in percent.
    /// </summary>
    public decimal DefaultTaxRate { get; set; } = 19;

    /// <summary>
    /// The labels that tell the document type: partial invoice, credit note, correction and proforma.
    /// </summary>
    public TypeRules Types { get; set; } = new();

    /// <summary>
    /// The VAT category of a zero rate.
    /// </summary>
    public string ZeroRateCategory { get; set; } = "none";

    /// <summary>
    /// The exemption reason for the zero-rate VAT breakdown.
    /// </summary>
    public string? ZeroRateExemptionReason { get; set; }

    /// <summary>
    /// Whether the VAT is derived from the gross amount when rounding.
    /// </summary>
    public bool VatFromGrossRounding { get; set; }

    /// <summary>
    /// The path of the rules file in a sample folder.
    /// </summary>
    public static string PathIn(string sampleFolder) => Path.Combine(sampleFolder, FileName);

    /// <summary>
    /// Loads the rules from a file.
    /// </summary>
    public static ExtractionRules Load(string path) => FromJson(File.ReadAllText(path), path);

    /// <summary>
    /// Parses the rules from their JSON form.
    /// </summary>
    public static ExtractionRules FromJson(string json, string origin = "JSON")
        => JsonSerializer.Deserialize<ExtractionRules>(json, JsonOptions)
            ?? throw new InvalidDataException(origin + " enthält keine Extraktionsregeln.");

    /// <summary>
    /// Serializes the rules - what the rule editor stores.
    /// </summary>
    public string ToJson() => JsonSerializer.Serialize(this, JsonWriteOptions);

    /// <summary>
    /// Writes the rules to a file as UTF-8 without byte order mark.
    /// </summary>
    public void Save(string path) => File.WriteAllText(path, ToJson(), new UTF8Encoding(false));

    /// <summary>
    /// Whether the rules have neither field nor rectangle rules.
    /// </summary>
    public bool IsEmpty => Fields.Count == 0 && Regions.Count == 0;

    // ---- accessors of the rule editor --------------------------------------------------------

    /// <summary>
    /// The keys of the label based fields.
    /// </summary>
    public static readonly string[] LabelKeys =
    {
        "number", "issueDate", "taxPoint", "servicePeriod", "dueDate", "units", "partial", "buyerRef",
        "orderRef", "project", "accountingRef", "period", "paymentTerms", "lineSum", "net", "vat", "gross",
        "prepaid", "due"
    };

    /// <summary>
    /// Whether a field key is one of the label based fields (<see cref="LabelKeys"/>).
    /// </summary>
    public static bool HasLabels(string key) => LabelKeys.Contains(key);

    /// <summary>
    /// The labels of a label based field, null when the field has no rule yet.
    /// </summary>
    public List<string>? LabelsOf(string key)
    {
        if (key.StartsWith("totals:", StringComparison.Ordinal))
        {
            return TotalsList(key);
        }
        var rule = key == "paymentTerms" ? PaymentTerms : key == "period" ? Period
            : Fields.GetValueOrDefault(key);
        return rule?.Labels;
    }

    /// <summary>
    /// Replaces the labels of a label based field; an empty list drops the rule unless it is a
    /// regex rule. Throws for field keys that are not label based.
    /// </summary>
    public void SetLabels(string key, IEnumerable<string> labels)
    {
        if (key.StartsWith("totals:", StringComparison.Ordinal) ? TotalsList(key) is null : !HasLabels(key))
        {
            throw new ArgumentException(
                "Das Feld " + key + " hat keine Belegtext-Regel - es wird im Extraktionsfenster" +
                " angeklickt.", nameof(key));
        }
        var cleaned = labels.Select(l => l.Trim()).Where(l => l.Length > 0).Distinct(
            StringComparer.OrdinalIgnoreCase).ToList();
        if (key.StartsWith("totals:", StringComparison.Ordinal))
        {
            var list = TotalsList(key);
            list.Clear();
            list.AddRange(cleaned);
            return;
        }
        if (key == "paymentTerms")
        {
            PaymentTerms = WithLabels(PaymentTerms, key, cleaned);
            return;
        }
        if (key == "period")
        {
            Period = WithLabels(Period, key, cleaned);
            return;
        }
        var rule = WithLabels(Fields.GetValueOrDefault(key), key, cleaned);
        if (rule is null)
        {
            Fields.Remove(key);
        }
        else
        {
            Fields[key] = rule;
        }
    }

    // A regex of its own survives a rule without labels: dropping the labels should not
    // become deleting the field.
    private static LabelRule? WithLabels(LabelRule? rule, string key, List<string> list)
    {
        var regexOnly = rule is not null && rule.Where.Equals("regex", StringComparison.OrdinalIgnoreCase)
            && !string.IsNullOrEmpty(rule.Regex);
        if (list.Count == 0)
        {
            return regexOnly ? rule : null;
        }
        rule ??= new LabelRule { Where = "after", Regex = Vocabulary.FieldRegex.GetValueOrDefault(key) };
        // A rule that gets labels reads its value after them.
        if (rule.Where.Equals("regex", StringComparison.OrdinalIgnoreCase))
        {
            rule.Where = "after";
        }
        rule.Labels = list;
        return rule;
    }

    // The label list of a totals key.
    private List<string> TotalsList(string key) => key.Split(':')[1] switch
    {
        "lineSum" => Totals.LineSum,
        "net" => Totals.Net,
        "vat" => Totals.VatLabels,
        "gross" => Totals.Gross,
        "prepaid" => Totals.Prepaid,
        "due" => Totals.DueLabels,
        _ => null!
    };

    /// <summary>
    /// The source of one recognition value.
    /// </summary>
    public RuleSource DescribeSource(string key)
    {
        if (Regions.TryGetValue(key, out var region))
        {
            return new RuleSource(RuleSourceKind.Rectangle, Array.Empty<string>(), string.Empty,
                Math.Max(1, region.Page));
        }
        if (key == "buyer")
        {
            return new RuleSource(RuleSourceKind.Buyer,
                Buyer.SectionLabels.Count > 0 ? Buyer.SectionLabels : Buyer.BeforeLabels,
                Buyer.HasBox ? "Rechteck" : string.Empty, 1);
        }
        if (key.StartsWith("item:", StringComparison.Ordinal) || key.StartsWith("totalItem:", StringComparison.Ordinal)
            || key.StartsWith("serviceCategory:", StringComparison.Ordinal)
            || key.StartsWith("serviceRate:", StringComparison.Ordinal))
        {
            return new RuleSource(RuleSourceKind.Table, Table.Name, string.Empty, 0);
        }
        if (key.StartsWith("payment:", StringComparison.Ordinal))
        {
            return new RuleSource(RuleSourceKind.PreviousPayments, PreviousPayments.HeaderLabels, string.Empty, 0);
        }
        if (key == "type")
        {
            return new RuleSource(RuleSourceKind.Type,
                Types.PartialInvoice.Concat(Types.CreditNote).Concat(Types.Correction).Concat(Types.Proforma).ToList(),
                string.Empty, 1);
        }
        if (key.StartsWith("totals:", StringComparison.Ordinal))
        {
            var list = key.Split(':')[1] switch
            {
                "lineSum" => Totals.LineSum,
                "net" => Totals.Net,
                "vat" => Totals.VatLabels,
                "gross" => Totals.Gross,
                "prepaid" => Totals.Prepaid,
                "due" => Totals.DueLabels,
                _ => new List<string>()
            };
            return new RuleSource(RuleSourceKind.Totals, list, string.Empty, 0);
        }
        var field = key == "paymentTerms" ? PaymentTerms : key == "period" ? Period : Fields.GetValueOrDefault(key);
        if (field is { Labels.Count: > 0 })
        {
            return new RuleSource(RuleSourceKind.Label, field.Labels, field.Where, field.Page);
        }
        if (field is not null)
        {
            return new RuleSource(RuleSourceKind.Label, Array.Empty<string>(), field.Where, field.Page);
        }
        return new RuleSource(RuleSourceKind.Auto, Array.Empty<string>(), string.Empty, 0);
    }
}

/// <summary>
/// One label based field of the rules.
/// </summary>
public sealed class LabelRule
{
    /// <summary>
    /// The label forms the field is introduced by.
    /// </summary>
    public List<string> Labels { get; set; } = new();

    /// <summary>
    /// Where the value sits: "after" the label, or "regex", found by <see cref="Regex"/>.
    /// </summary>
    public string Where { get; set; } = "after";

    /// <summary>
    /// Whether the search skips the buyer box.
    /// </summary>
    public bool SkipBuyerBox { get; set; } = true;

    /// <summary>
    /// The regular expression with one capture group.
    /// </summary>
    public string? Regex { get; set; }

    /// <summary>
    /// The page a rule searches; 0 is any invoice page.
    /// </summary>
    public int Page { get; set; }
}
