/*
 * Turns a recognized document into one Markdown string, walking each page's elements in order and
 * writing headings, paragraphs, form fields, tables, lists, fragment blocks and cached thumbnails.
 * Export calls Prepare first, which fills the shared state: the table continuation lookup, the set
 * of tables to skip, the word dictionary used for dehyphenation and, only when Options is set, the
 * thumbnail cache and an element-to-page map. WriteElements then dispatches on element type to the
 * private renderers, which append to one StringBuilder.
 */
using InvoiceRecognition.Services.Intelligence;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class MarkdownExporter
{
    private ThumbnailFileCache? m_ThumbnailCache;
    private WordDictionary? m_WordDictionary;
    private Dictionary<TextBlockGroup, List<TextBlockGroup>> m_LineLookup = [];
    private HashSet<TextBlockGroup> m_PreferredLines = [];
    private Dictionary<ElementBase, int> m_ElementPageIndices = [];

    public FieldDescriptor? Options { get; init; }
    public IReadOnlySet<ElementBase>? HiddenElements { get; init; }

    /// <summary>
    /// Must run before WriteElements; without it the lookups stay empty and the word dictionary
    /// stays null. The page map is filled only when Options is set, so thumbnails can never be
    /// written without it.
    /// </summary>
    internal void Prepare(PageTextData doc)
    {
        m_LineLookup = TableContinuations.Collect(doc);
        m_PreferredLines = TableContinuations.FlattenPairs(m_LineLookup);
        m_WordDictionary = WordDictionary.FromDocument(doc);

        if (Options is not null)
        {
            m_ThumbnailCache = new(Options);
            m_ElementPageIndices = new();
            for (int pageIndex = 0; pageIndex < doc.Annotations.Count; pageIndex++)
            {
                foreach (ElementBase element in doc.Annotations[pageIndex].EnumerateAll())
                {
                    // An element enumerated on more than one page keeps the last page index.
                    m_ElementPageIndices[element] = pageIndex;
                }
            }
        }
    }

    public string Export(PageTextData doc)
    {
        Prepare(doc);

        StringBuilder sb = new();
        foreach (LayoutNode page in doc.Annotations)
        {
            WriteElements(sb, page.EnumerateAll());
        }

        // Collapses any trailing blank lines into exactly one newline, so "text\n\n" becomes
        // "text\n".
        return sb.ToString().TrimEnd() + "\n";
    }

    internal void WriteElements(StringBuilder sb, IEnumerable<ElementBase> elements)
    {
        // Form fields set this instead of writing a blank line, so consecutive fields stay
        // together as one list and get a single separating blank line before the next other
        // element or at the end.
        bool needBlankLine = false;
        foreach (ElementBase element in elements)
        {
            if (HiddenElements?.Contains(element) == true)
            {
                continue;
            }

            // Required-flag holders write nothing, so they must not end a field run either.
            if (needBlankLine && element is not FormField && element is not RequiredFlagHolder)
            {
                sb.AppendLine();
                needBlankLine = false;
            }

            switch (element)
            {
                case RequiredFlagHolder:
                    break;
                case CaptureState capture:
                    // A thumbnail is written only when the capture isn't locked, the cache exists,
                    // the element's page is known and the cache resolves a path; otherwise the
                    // capture is silently dropped.
                    if (capture.IsLocked() || m_ThumbnailCache is null || !m_ElementPageIndices.TryGetValue(element, out int pageIndex))
                    {
                        break;
                    }
                    string? path = m_ThumbnailCache.ResolveCachedPath(capture, pageIndex);
                    if (path is null)
                    {
                        break;
                    }
                    sb.Append(StringTable.Decode(-430483267)).Append(ThumbnailFileCache.GetDisplayTitle(capture))
                      .Append(StringTable.Decode(-430484496)).Append(path)
                      .AppendLine(StringTable.Decode(-430484485));
                    sb.AppendLine();
                    break;
                case FormField field:
                    needBlankLine |= RenderField(sb, field);
                    break;
                case Heading heading:
                    // The heading level becomes the count of hash marks, so level 2 gives "## "
                    // followed by the dehyphenated text.
                    sb.Append(new string('#', heading.Level)).Append(' ').AppendLine(FormatText(heading));
                    sb.AppendLine();
                    break;
                case TextBlockGroup table:
                    // Tables in this set are not written where they occur; the lookup lists them
                    // after the table they belong to, and they are written there.
                    if (m_PreferredLines.Contains(table))
                    {
                        break;
                    }
                    RenderTable(sb, table);
                    if (m_LineLookup.TryGetValue(table, out List<TextBlockGroup>? continuations))
                    {
                        foreach (TextBlockGroup continuation in continuations)
                        {
                            // Continuations add rows only, with no header or alignment line, so
                            // they read as part of the preceding table.
                            RenderRows(sb, continuation);
                        }
                    }
                    sb.AppendLine();
                    break;
                case LabeledList list:
                    RenderList(sb, list);
                    sb.AppendLine();
                    break;
                case TextBlock2 block:
                    RenderFragments(sb, block);
                    sb.AppendLine();
                    break;
                case Paragraph p:
                    sb.AppendLine(FormatText(p));
                    sb.AppendLine();
                    break;
            }
        }

        if (needBlankLine)
        {
            sb.AppendLine();
        }
    }

    private static bool RenderField(StringBuilder sb, FormField field)
    {
        // Push buttons write nothing and return false so they don't start a blank-line run.
        if (field.Kind == FieldKind.PushButton)
        {
            return false;
        }

        if (field.Kind == FieldKind.Checkbox || field.Kind == FieldKind.RadioButton)
        {
            // Checkboxes and radio buttons become task items: a checked box gives "- [x] label".
            sb.Append("- [").Append(field.IsChecked() ? 'x' : ' ').Append("] ")
              .AppendLine(field.DisplayLabel);
        }
        else
        {
            // The value part is appended only when a value exists; an empty value leaves "-
            // **label**: " with nothing after it.
            sb.Append("- **").Append(field.DisplayLabel).Append("**: ")
              .Append(string.IsNullOrEmpty(field.GetValue()) ? string.Empty
                                    : StringTable.Decode(-430504252) + field.GetValue())
              .AppendLine();
        }

        return true;
    }

    private void RenderFragments(StringBuilder sb, TextBlock2 block)
    {
        foreach (Fragment fragment in block.Fragments)
        {
            string text = FormatText(fragment.Runs);
            // In compact blocks a marker containing digits is reduced to its digits alone, so a
            // marker "3)" is written as "3" followed by the decoded suffix and the text.
            if (block.IsCompact && fragment.Marker.Any(char.IsDigit))
            {
                sb.Append(new string(fragment.Marker.Where(char.IsDigit).ToArray()))
                  .Append(StringTable.Decode(-430503628)).AppendLine(text);
                continue;
            }

            if (block.IsCompact)
            {
                sb.Append(StringTable.Decode(-430483237)).Append(fragment.Marker).Append(' ').AppendLine(text);
            }
            else
            {
                sb.Append(StringTable.Decode(-430483237)).AppendLine(text);
            }
        }
    }

    private string FormatText(Paragraph paragraph)
    {
        // Both overloads pass the document's word dictionary so hyphenated line breaks can be
        // joined; before Prepare it is null.
        return Dehyphenator.JoinFragments(paragraph.Runs, m_WordDictionary);
    }

    private string FormatText(List<TextLine> lines)
    {
        return Dehyphenator.JoinFragments(lines, m_WordDictionary);
    }

    private static void RenderTable(StringBuilder sb, TextBlockGroup table)
    {
        int columnCount = table.Pairs.Count;
        // When at least one leading line is skipped, header text comes from the column words;
        // otherwise the header cells are empty strings, one per column.
        string[] headers = table.GetLeadingSkip() >= 1
            ? Enumerable.Range(0, columnCount).Select(columnIndex => FormatColumnHeader(table, columnIndex)).ToArray()
            : new string[columnCount].Select(_ => string.Empty).ToArray();

        sb.Append("| ").AppendJoin(" | ", headers).AppendLine(" |");
        sb.Append('|');
        // One alignment cell per column pair, chosen from the pair's first part; unrecognized
        // values take the default marker.
        foreach (ValuePair pair in table.Pairs)
        {
            sb.Append(pair.GetFirstPart() switch
            {
                ColumnAlignment.Right => StringTable.Decode(-430483212),
                ColumnAlignment.Center => StringTable.Decode(-430482685),
                ColumnAlignment.Left => StringTable.Decode(-430482671),
                _ => StringTable.Decode(-430482660)
            }).Append('|');
        }
        sb.AppendLine();

        RenderRows(sb, table);
    }

    private static void RenderRows(StringBuilder sb, TextBlockGroup table)
    {
        // Skips the same leading line count used for headers, so with a skip of 2 data starts at
        // the third line; continuation tables are skipped the same way.
        foreach (PageContent row in table.Lines.Skip(table.GetLeadingSkip()))
        {
            sb.Append("| ").AppendJoin(" | ", row.Items.Select(cell => EscapeCell(cell))).AppendLine(" |");
        }
    }

    private static void RenderList(StringBuilder sb, LabeledList list)
    {
        sb.Append(StringTable.Decode(-430482648)).Append(EscapePipes(list.Label ?? string.Empty)).AppendLine(" |");
        sb.AppendLine(StringTable.Decode(-430482631));

        foreach (TaggedEntry entry in list.Items)
        {
            // Entries with index 0 use a different row layout from the tag, name and limit rows; a
            // null limit leaves the last cell empty.
            if (entry.GetIndex() == 0)
            {
                sb.Append(StringTable.Decode(-430482604))
                  .Append(EscapePipes(EllipsisTrimmer.TrimTrailingEllipsis(entry.GetName())))
                  .AppendLine(StringTable.Decode(-430482590));
            }
            else
            {
                sb.Append("| ").Append(EscapePipes(entry.Tag ?? string.Empty))
                  .Append(" | ").Append(EscapePipes(EllipsisTrimmer.TrimTrailingEllipsis(entry.GetName())))
                  .Append(" | ").Append(entry.GetLimit()?.ToString() ?? string.Empty)
                  .AppendLine(" |");
            }
        }
    }

    private static string EscapeCell(TextBlock cell)
    {
        return EscapeCell(cell.JoinText());
    }

    private static string EscapeCell(string text)
    {
        // Newlines are replaced with the same separator used between header words, so each cell
        // stays on a single Markdown table line.
        return text.Replace(StringTable.Decode(-430486652), StringTable.Decode(-430482576))
                   .Replace("\n", StringTable.Decode(-430483727));
    }

    private static string FormatColumnHeader(TextBlockGroup table, int columnIndex)
    {
        return string.Join(StringTable.Decode(-430483727), table.GetColumnWords(columnIndex).Select(word => EscapeCell(word)));
    }

    internal static string EscapePipes(string text)
    {
        // Does the same first replacement as EscapeCell but keeps newlines, for text that is not a
        // multi-line cell.
        return text.Replace(StringTable.Decode(-430486652), StringTable.Decode(-430482576));
    }
}
