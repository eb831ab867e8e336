namespace MelroLia
{
    /// <summary>Which file of a V1 profile a task group worked on.</summary>
    public enum V1SourceType
    {
        Pdf,
        Xml,
        Attachments,
        Extract
    }

    /// <summary>State of a V1 task group flag: active (Backup), switched off (Ignored) or sent by mail (Sent).</summary>
    public enum TaskState
    {
        Backup,
        Ignored,
        Sent
    }
}
