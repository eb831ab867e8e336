namespace InvoiceRecognition;

/// <summary>
/// One rule of a column match: a column whose header holds the label runs as the role.
/// </summary>
public sealed class ColumnAssignment
{
    /// <summary>
    /// The label the column header must hold.
    /// </summary>
    public string Header { get; set; } = string.Empty;

    /// <summary>
    /// The column role.
    /// </summary>
    public string Role { get; set; } = string.Empty;
}
