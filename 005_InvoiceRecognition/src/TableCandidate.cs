/*
 * Holds one detected table: its page, layout and block kinds, title and caption text, bounding
 * rectangle, first and last row indices, column count and content.
 */
using PdfParserLibrary.DocumentModel;

internal sealed class TableCandidate
{
    public required int PageNumber { get; init; }

    public required ClusterKind Layout { get; init; }

    public required BlockKind Style { get; init; }

    public required string Title { get; init; }

    public required string Caption { get; init; }

    public required Rect Bounds { get; init; }

    public required int FirstRow { get; init; }

    public required int LastRow { get; init; }

    public required int ColumnCount { get; init; }

    public required string Content { get; init; }
}
