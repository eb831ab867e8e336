/// <summary>
/// A paragraph bound to the page it was read from.
/// </summary>
internal sealed class PageParagraph : Paragraph
{
    public required int PageNumber { get; init; }

    /// <summary>
    /// Defaults to false when the initializer leaves it out.
    /// </summary>
    public bool Visible { get; init; }
}
