namespace InvoiceRecognition;

/// <summary>
/// Where the buyer address sits on the invoice.
/// </summary>
public sealed class BuyerRules
{
    /// <summary>
    /// The labels that stand before the buyer address.
    /// </summary>
    public List<string> BeforeLabels { get; set; } = new();

    /// <summary>
    /// The labels that head the buyer section.
    /// </summary>
    public List<string> SectionLabels { get; set; } = new();

    /// <summary>
    /// The largest horizontal position of the address, as a fraction of the page width.
    /// </summary>
    public double MaxXFraction { get; set; } = 0.55;

    /// <summary>
    /// The left edge of the buyer box.
    /// </summary>
    public double X { get; set; }

    /// <summary>
    /// The top edge of the buyer box.
    /// </summary>
    public double Y { get; set; }

    /// <summary>
    /// The width of the buyer box.
    /// </summary>
    public double Width { get; set; }

    /// <summary>
    /// The height of the buyer box.
    /// </summary>
    public double Height { get; set; }

    /// <summary>
    /// The text of the line the address follows.
    /// </summary>
    public string? AfterLineContaining { get; set; }

    /// <summary>
    /// Whether a buyer box is set.
    /// </summary>
    public bool HasBox => Width > 0d && Height > 0d;
}
