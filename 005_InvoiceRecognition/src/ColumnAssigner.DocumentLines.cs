/*
 * Flattens a document's elements into one lazily produced sequence of text lines, reaching through
 * three kinds of container with different nesting, and declares a private record that bundles data
 * about a region.
 */
using InvoiceRecognition.Services.Intelligence;
using System.Collections.Generic;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnAssigner
{
    /// <summary>
    /// Yields every text line of the document, whatever kind of element holds it.
    /// </summary>
    private static IEnumerable<TextLine> EnumerateLines(LayoutNode document)
    {
        // Lines come out in element order; elements of any other type add no lines and are skipped
        // without error.
        foreach (ElementBase element in document.GetElements())
        {
            if (element is Paragraph paragraph)
            {
                foreach (TextLine line in paragraph.Runs)
                {
                    yield return line;
                }
            }
            else if (element is TextBlockGroup group)
            {
                // Grouped blocks nest two levels deep: each page content holds blocks, and each
                // block holds its own lines.
                foreach (PageContent content in group.Lines)
                {
                    foreach (TextBlock block in content.Items)
                    {
                        foreach (TextLine line in block.Runs)
                        {
                            yield return line;
                        }
                    }
                }
            }
            else if (element is TextBlock2 fragmentedBlock)
            {
                foreach (Fragment fragment in fragmentedBlock.Fragments)
                {
                    foreach (TextLine line in fragment.Runs)
                    {
                        yield return line;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Positional properties are init-only, but the list held in WeightedBounds can still be
    /// changed through its reference.
    /// </summary>
    private sealed record RegionResult(
        IReadOnlyList<Annotation> Tokens,
        int Index,
        List<(Rect, double)> WeightedBounds,
        bool IncludeHidden);
}
