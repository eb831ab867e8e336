/*
 * Holds static state for previewing storage placeholders: an example file, a profile name and an
 * optional parsed invoice. Context packs these into a new PrisaRel.PlaceholderContext on each
 * call.
 */
using System;
using s2industries.ZUGFeRD;

namespace AutomaticZugferdGenerator.Services;

public static class StoragePreviewContext
{
    public static string ExampleFile { get; set; } = string.Empty;
    public static string ProfileName { get; set; } = string.Empty;
    public static InvoiceDescriptor? Invoice { get; set; }

    public static bool HasExample => ExampleFile.Length > 0;

    public static PrisaRel.PlaceholderContext Context()
    {
        return new PrisaRel.PlaceholderContext
        {
            Invoice = Invoice,
            FilePath = ExampleFile,
            OriginalFileName = System.IO.Path.GetFileNameWithoutExtension(ExampleFile),
            ProfileName = ProfileName,
            ProcessedDate = DateTime.Now,
            Language = AppData.IsGerman ? "de" : "en"
        };
    }
}
