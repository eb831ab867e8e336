/*
 * Turns extracted page data into an XML-style invoice document whose body lists headlines,
 * paragraphs, tables, lists, form fields, signature blocks and capture entries. GenerateHtml wraps
 * the output of RenderBody in a fixed envelope that carries the resolved file name. RenderBody
 * first calls BuildIndex, which fills the shared per-document state (table continuations, merged
 * groups, word dictionary, element-to-page map), and then walks every page's elements in order.
 * RenderSymbols depends on that state, so BuildIndex must run before it whenever it is called
 * directly.
 */
using InvoiceRecognition.Services.Intelligence;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

internal sealed class LegacyTextRenderer {
    /// <summary>
    /// Created only when Options is set; while it is null, every capture element is skipped.
    /// </summary>
    private ThumbnailFileCache? thumbnailCache;
    private readonly FieldDescriptor? options;
    private readonly IReadOnlySet<ElementBase>? excludedSymbols;
    /// <summary>
    /// Set by BuildIndex and used by JoinFragments to rejoin hyphenated fragments, so text
    /// rendering before BuildIndex has no dictionary.
    /// </summary>
    private WordDictionary dictionary;
    /// <summary>
    /// Maps a leading table group to the groups whose body rows are appended to its table.
    /// </summary>
    private Dictionary<TextBlockGroup, List<TextBlockGroup>> continuations = new();
    /// <summary>
    /// Groups in this set are skipped at top level so that their rows are not rendered twice.
    /// </summary>
    private HashSet<TextBlockGroup> mergedGroups = new();
    /// <summary>
    /// Page index per element; an element found on several pages keeps the last page index.
    /// </summary>
    private Dictionary<ElementBase, int> elementPages = new();

    public string GenerateHtml(PageTextData data)
        => WrapDocument(ResolveFileName(data), RenderBody(data));

    /// <summary>
    /// Every value except the escaped file name and the body is fixed text, and the body is
    /// inserted as-is, so it must already be escaped.
    /// </summary>
    internal static string WrapDocument(string fileName, string body) {
        var sb = new StringBuilder("<Invoice>");
        sb.AppendLine();
        sb.AppendLine("  <ProcessInfo>");
        sb.AppendLine("    <ConversionSource>PDF</ConversionSource>");
        sb.AppendLine("    <PdfFies>false</PdfFies>");
        sb.Append("    <FileName>").Append(Escape(fileName)).AppendLine("</FileName>");
        sb.AppendLine("  </ProcessInfo>");
        sb.AppendLine("  <Content>");
        sb.AppendLine("    <Orientation>0</Orientation>");
        sb.AppendLine("    <Width>1000</Width>");
        sb.AppendLine("    <Height>1414</Height>");
        sb.AppendLine("    <VectorShapes/>");
        sb.AppendLine("    <VectorShapeOutlines/>");
        sb.AppendLine("    <ID>0</ID>");
        sb.Append(body);
        sb.AppendLine("  </Content>");
        sb.AppendLine("</Invoice>");
        return sb.ToString();
    }

    public FieldDescriptor? Options {
        get => options;
        init => options = value;
    }

    public IReadOnlySet<ElementBase>? ExcludedSymbols {
        get => excludedSymbols;
        init => excludedSymbols = value;
    }

    private string JoinFragments(List<TextLine> lines) => Dehyphenator.JoinFragments(lines, dictionary);

    /// <summary>
    /// Rebuilds all per-document state on every call, so reusing an instance for another document
    /// replaces the previous indexes.
    /// </summary>
    internal void BuildIndex(PageTextData data) {
        continuations = TableContinuations.Collect(data);
        mergedGroups = TableContinuations.FlattenPairs(continuations);
        dictionary = WordDictionary.FromDocument(data);
        // The page map is needed only for thumbnail lookups, so it is built only when a cache can
        // exist.
        if (Options != null) {
            thumbnailCache = new ThumbnailFileCache(Options);
            elementPages = new Dictionary<ElementBase, int>();
            for (int pageIndex = 0; pageIndex < data.Annotations.Count; pageIndex++)
                foreach (var element in data.Annotations[pageIndex].GetElements())
                    elementPages[element] = pageIndex;
        }
    }

    public string RenderBody(PageTextData data) {
        BuildIndex(data);
        var sb = new StringBuilder();
        foreach (var node in data.Annotations)
            RenderSymbols(sb, node.GetElements());
        return sb.ToString();
    }

    internal void RenderSymbols(StringBuilder sb, IEnumerable<ElementBase> elements) {
        foreach (var element in elements) {
            // Excluded elements and required-flag holders produce no output; elements matching
            // none of the types below are also dropped silently.
            if (ExcludedSymbols?.Contains(element) == true
                || element is RequiredFlagHolder)
                continue;
            if (element is CaptureState capture) {
                // A capture is written only when it is unlocked, a cache exists and its page is
                // known; a null cached path also writes nothing.
                if (capture.IsLocked() || thumbnailCache == null
                    || !elementPages.TryGetValue(element, out int pageIndex)) continue;
                string path = thumbnailCache.ResolveCachedPath(capture, pageIndex);
                if (path != null) sb.Append("  <Word BBOX=\"").Append(Escape(path)).Append("\" page=\"").Append(Escape(ThumbnailFileCache.GetDisplayTitle(capture))).AppendLine("\">");
                continue;
            }
            if (element is Heading heading) {
                // Keeps headline levels within 1 to 6, e.g. level 0 becomes 1 and level 9 becomes
                // 6.
                int level = System.Math.Clamp(heading.Level, 1, 6);
                sb.Append("  <Headline level=\"").Append(level).Append("\">").Append(Escape(JoinFragments(heading.Runs))).AppendLine("</Headline>");
                continue;
            }
            if (element is TextBlockGroup group) {
                // A follower group has already been emitted inside its leader's table.
                if (mergedGroups.Contains(group)) continue;
                RenderTable(sb, group, continuations.GetValueOrDefault(group));
                continue;
            }
            if (element is SignatureBlock signature) {
                RenderSignatureBlock(sb, signature);
                continue;
            }
            if (element is TextBlock2 list) {
                RenderList(sb, list);
                continue;
            }
            if (element is FormField field) {
                RenderFormField(sb, field);
                continue;
            }
            if (element is Paragraph paragraph)
                sb.Append("  <Paragraph>").Append(Escape(JoinFragments(paragraph.Runs))).AppendLine("</Paragraph>");
        }
    }

    private static void RenderFormField(StringBuilder sb, FormField field) {
        // Push buttons carry no displayable value and are omitted.
        if (field.Kind == FieldKind.PushButton) return;
        switch (field.Kind) {
            case FieldKind.Checkbox: case FieldKind.RadioButton:
                // Checked boxes use U+2611 and unchecked ones U+2610, followed by the label.
                sb.Append("  <Paragraph>").Append(field.IsChecked() ? '\u2611' : '\u2610').Append(' ').Append(Escape(field.DisplayLabel)).AppendLine("</Paragraph>");
                break;
            // An empty or null value still yields the label followed by a colon and a space.
            default: sb.Append("  <Headline level=\"3\">").Append(Escape(field.DisplayLabel)).Append(": ").Append(string.IsNullOrEmpty(field.GetValue()) ? string.Empty : Escape(field.GetValue())).AppendLine("</Headline>");
                break;
        }
    }

    private static void RenderTable(StringBuilder sb, TextBlockGroup group, List<TextBlockGroup>? followers) {
        sb.AppendLine("  <Table>");
        // The first GetLeadingSkip lines are header rows; e.g. 5 lines with skip 2 give 2 header
        // rows and 3 body rows.
        if (group.GetLeadingSkip() >= 1) {
            sb.AppendLine("    <TableHeader>");
            foreach (var row in group.Lines.Take(group.GetLeadingSkip()))
                RenderRow(sb, row, group, "th");
            sb.AppendLine("    </TableHeader>");
        }
        sb.AppendLine("    <TableBody>");
        foreach (var row in group.Lines.Skip(group.GetLeadingSkip()))
            RenderRow(sb, row, group, "td");
        // Each follower drops its own leading rows, so a continuation with 4 lines and skip 1 adds
        // 3 body rows and its repeated header is not shown.
        foreach (var follower in followers ?? [])
            foreach (var row in follower.Lines.Skip(follower.GetLeadingSkip()))
                RenderRow(sb, row, follower, "td");
        sb.AppendLine("    </TableBody>");
        sb.AppendLine("  </Table>");
    }

    private static void RenderRow(StringBuilder sb, PageContent row, TextBlockGroup group, string cellTag) {
        sb.Append("      <TableRow>");
        for (int column = 0; column < row.Items.Count; column++) {
            var cell = row.Items[column];
            // Cells flagged as headers are left out of the row entirely, but the column index
            // still advances.
            if (cell.GetIsHeader()) continue;
            // In body rows, non-empty cells in the first GetColumnCount columns become row
            // headers.
            bool isRowHeader = cellTag == "td" && column < group.GetColumnCount() && !cell.IsEmpty();
            string tag = isRowHeader ? "th" : cellTag;
            sb.Append('<').Append(tag);
            if (isRowHeader) sb.Append(" scope=\"row\"");
            // Span attributes are written only for values above 1, so single cells carry none.
            if (cell.GetRowSpan() > 1) sb.Append(" colspan=\"").Append(cell.GetRowSpan()).Append('"');
            if (cell.GetColumnSpan() > 1) sb.Append(" rowspan=\"").Append(cell.GetColumnSpan()).Append('"');
            sb.Append(GetAlignmentAttribute(group, column)).Append('>').Append(CellText(cell)).Append("</").Append(tag).Append('>');
        }
        sb.AppendLine("</TableRow>");
    }

    private static string GetAlignmentAttribute(TextBlockGroup group, int column)
        => column >= group.Pairs.Count ? string.Empty : group.Pairs[column].GetFirstPart() switch {
            ColumnAlignment.Right => " align=\"right\"",
            ColumnAlignment.Center => " align=\"center\"",
            _ => string.Empty
        };

    private static string CellText(TextBlock cell)
        => string.Join(" ", cell.Runs.Select(line => Escape(line.JoinedText())));

    private static void RenderSignatureBlock(StringBuilder sb, SignatureBlock signature) {
        sb.AppendLine("  <SignatureBlock>");
        sb.AppendLine("  <Table>");
        // The signatory line is placed inside the table, before the body.
        if (signature.Label != null) sb.Append("    <Paragraph>Signatory: ").Append(Escape(signature.Label)).AppendLine("</Paragraph>");
        sb.AppendLine("    <TableBody>");
        // Index 0 is rendered as a single signature cell; other entries get tag, name and limit
        // cells, and a null tag or limit becomes an empty cell.
        foreach (var entry in signature.Items)
            if (entry.GetIndex() == 0) sb.Append("      <TableRow><td>Signature: ").Append(Escape(EllipsisTrimmer.TrimTrailingEllipsis(entry.GetName()))).AppendLine("</td></TableRow>");
            else sb.Append("      <TableRow><td>").Append(Escape(entry.Tag ?? string.Empty)).Append("</td><td>").Append(Escape(EllipsisTrimmer.TrimTrailingEllipsis(entry.GetName()))).Append("</td><td>").Append(entry.GetLimit()?.ToString() ?? string.Empty).AppendLine("</td></TableRow>");
        sb.AppendLine("    </TableBody>");
        sb.AppendLine("  </Table>");
        sb.AppendLine("  </SignatureBlock>");
    }

    private void RenderList(StringBuilder sb, TextBlock2 list) {
        // All returns true on an empty fragment list, so a compact list with no fragments still
        // counts as numbered.
        bool numbered = list.IsCompact && list.Fragments.All(fragment => fragment.Marker.Any(char.IsDigit));
        string tag = numbered ? "ol" : "ul";
        sb.Append('<').Append(tag).AppendLine(">");
        foreach (var fragment in list.Fragments) {
            string text = Escape(JoinFragments(fragment.Runs));
            // The value keeps only the marker's digits, e.g. "12)" gives 12 and "1.2" gives 12.
            if (numbered) sb.Append("  <li value=\"").Append(new string(fragment.Marker.Where(char.IsDigit).ToArray())).Append("\">").Append(text).AppendLine("</li>");
            else if (list.IsCompact) sb.Append("  <li>").Append(Escape(fragment.Marker)).Append(' ').Append(text).AppendLine("</li>");
            else sb.Append("  <li>").Append(text).AppendLine("</li>");
        }
        sb.Append("</").Append(tag).AppendLine(">");
    }

    /// <summary>
    /// A non-blank author wins; otherwise the title without its extension, e.g. "inv.pdf" gives
    /// "inv", or "document" when there is no title.
    /// </summary>
    private static string ResolveFileName(PageTextData data) => string.IsNullOrWhiteSpace(data.GetAuthor()) ? (data.GetTitle() == null ? "document" : Path.GetFileNameWithoutExtension(data.GetTitle()!)) : data.GetAuthor();

    /// <summary>
    /// Ampersands are replaced first so that the entities added by later replacements are not
    /// escaped again.
    /// </summary>
    private static string Escape(string text) => text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
}
