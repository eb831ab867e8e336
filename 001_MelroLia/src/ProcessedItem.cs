namespace MelroLia;

public class ProcessedItem
{
    public ProcessedItem() { }

    public int Id { get; set; }
    public TaskType TaskType { get; set; }
    /// <summary>
    /// Values are explicit, so existing numbers stay fixed when members are added.
    /// </summary>
    public enum ResultStatus
    {
        None = 0,
        Success = 1,
        Error = 2,
        NoMatch = 3,
        NotOverwritten = 4,
        Skipped = 5,
        NoInvoiceData = 6,
    }
    public ResultStatus Status { get; set; }
    public string ErrorMessage { get; set; } = string.Empty;
    /// <summary>
    /// Text properties start empty rather than null, and TimeStamp starts at DateTime.MinValue.
    /// </summary>
    public DateTime TimeStamp { get; set; } = DateTime.MinValue;
    public string ResultText { get; set; } = string.Empty;
    /// <summary>
    /// Set when the processing result is kept as a draft; <see cref="DraftId"/> references the stored draft.
    /// </summary>
    public bool SavedAsDraft { get; set; } = false;
    public string DraftId { get; set; } = string.Empty;
}
