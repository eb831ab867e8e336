namespace PrisaRel;

/// <summary>One row of the §9.3 register: an invoice the customer has been sent this calendar year.</summary>
public sealed class DeliveredInvoice
{
    public string InvoiceNo { get; set; } = string.Empty;
    public DateTime? InvoiceDate { get; set; }
    public decimal? Gross { get; set; }
    public string FileHash { get; set; } = string.Empty;
    public DateTime Time { get; set; } = DateTime.Now;
    public string File { get; set; } = string.Empty;
    public string OutputPath { get; set; } = string.Empty;
}

/// <summary>What the register has to say about one invoice.</summary>
public enum DeliveredMatchKind
{
    Exact,
    Extended,
    NameMismatch,
    WrongDate,
}

/// <summary>The outcome of the register check (§9.3, §9.5).</summary>
public sealed record DeliveredMatch(DeliveredMatchKind Kind, DeliveredInvoice Entry);
