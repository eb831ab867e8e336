/*
 * Holds a value's text with its location, page and rectangle, plus optional user-defined flag and
 * label.
 */
namespace InvoiceCore;

public sealed record ValueSource(
    string Location,
    int Page,
    double X,
    double Y,
    double Width,
    double Height,
    string Text)
{
    public bool UserDefined { get; init; }
    public string? Label { get; init; }
    /// <summary>
    /// Both dimensions must be positive; zero or negative width or height means no box.
    /// </summary>
    public bool HasBox => Width > 0 && Height > 0;
    public double Right => X + Width;
    public double Bottom => Y + Height;
}
