/// <summary>
/// Holds a field's label, an optional hint and a resolver mapping an int and a Rect to a possibly
/// null Segment, all fixed once at initialization.
/// </summary>
internal sealed class FieldDescriptor {
    private readonly string label;
    private readonly System.Func<int, PdfParserLibrary.DocumentModel.Rect, Segment?> valueResolver;
    private readonly string hint;

    public FieldDescriptor() {
    }

    public required string Label { get => label; init => label = value; }

    public required System.Func<int, PdfParserLibrary.DocumentModel.Rect, Segment?> ValueResolver { get => valueResolver; init => valueResolver = value; }

    /// <summary>
    /// Not required, so it stays null when an initializer omits it.
    /// </summary>
    public string Hint { get => hint; init => hint = value; }
}
