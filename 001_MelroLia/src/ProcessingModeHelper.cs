namespace MelroLia;

/// <summary>
/// Shared, UI neutral file extensions and target file types for the file based processing output modes.
/// </summary>
public static class ProcessingModeHelper
{
    public static string GetAcceptedExtension(ProcessingMode mode)
    {
        return mode == ProcessingMode.Xml ? ".xml" : ".pdf";
    }

    public static InvoiceFileExtensions GetTaskTargetFileType(ProcessingMode mode)
    {
        return mode == ProcessingMode.Pdf ? InvoiceFileExtensions.pdf : InvoiceFileExtensions.xml;
    }

    public static bool Accepts(ProcessingMode mode, string filePath)
    {
        return !string.IsNullOrEmpty(filePath) && filePath.EndsWith(GetAcceptedExtension(mode), StringComparison.OrdinalIgnoreCase);
    }
}
