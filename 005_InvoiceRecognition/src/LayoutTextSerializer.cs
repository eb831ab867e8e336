/*
 * Flattens a page's layout annotations into plain text: table rows, tagged entries, text blocks,
 * form fields and paragraphs each become lines, with a blank line after every annotation that
 * wrote something. A word dictionary built from the page is passed to the paragraph joiner, and
 * elements in the optional exclusion set or of type CaptureState are skipped.
 */
using InvoiceRecognition.Services.Intelligence;
using System.Linq;

internal sealed class LayoutTextSerializer {
    private readonly System.Collections.Generic.IReadOnlySet<ElementBase> excludedFields;

    public LayoutTextSerializer() {
    }

    /// <summary>
    /// May be left unset; a null set excludes nothing, because the check in BuildFormText compares
    /// against true.
    /// </summary>
    public System.Collections.Generic.IReadOnlySet<ElementBase> ExcludedFields { get => excludedFields; init => excludedFields = value; }

    public string BuildFormText(PageTextData page) {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        WordDictionary dictionary = WordDictionary.FromDocument(page);
        foreach (LayoutNode node in page.Annotations) {
            // Remembers the length so the blank separator is added only when this annotation
            // produced output.
            var start = builder.Length;
            foreach (ElementBase element in node.GetElements()) {
                if (ExcludedFields?.Contains(element) == true || element is CaptureState) {
                    continue;
                }
                switch (element) {
                    case TextBlockGroup group: {
                        foreach (PageContent line in group.Lines) {
                            // Header cells are dropped and newlines inside a cell become spaces,
                            // so each row stays one tab-separated line.
                            builder.AppendLine(string.Join('\t', line.Items.Where(cell => !cell.GetIsHeader()).Select(cell => cell.JoinText().Replace('\n', ' '))));
                        }
                        break;
                    }
                    case TaggedEntryGroup list: {
                        foreach (TaggedEntry entry in list.Items) {
                            builder.AppendLine(string.Join(
                                '\x09',
                                new string?[] { entry.Tag, EllipsisTrimmer.TrimTrailingEllipsis(entry.GetName()), entry.GetLimit()?.ToString() }.Where(value => !string.IsNullOrEmpty(value))));
                        }
                        break;
                    }
                    case TextBlock2 block: {
                        builder.AppendLine(block.Render());
                        break;
                    }
                    case FormField field: {
                        if (field.Kind == FieldKind.PushButton) {
                            break;
                        }
                        // Checkboxes and radio buttons get a checked or unchecked marker before
                        // the label; other fields use a different suffix when their value is
                        // empty.
                        builder.AppendLine(field.Kind is FieldKind.Checkbox or FieldKind.RadioButton
                            ? StringTable.Decode(-430482557) + (field.IsChecked() ? StringTable.Decode(-430500192) : StringTable.Decode(-430504252)) + StringTable.Decode(-430485641) + field.DisplayLabel
                            : string.IsNullOrEmpty(field.GetValue()) ? field.DisplayLabel + StringTable.Decode(-430482565)
                            : field.DisplayLabel + StringTable.Decode(-430503879) + field.GetValue());
                        break;
                    }
                    case Paragraph paragraph: {
                        builder.AppendLine(Dehyphenator.JoinFragments(paragraph.Runs, dictionary));
                        break;
                    }
                }
            }
            if (builder.Length > start) {
                builder.AppendLine();
            }
        }
        // TrimEnd also removes the final blank separator; a page with no output yields only the
        // decoded suffix.
        return builder.ToString().TrimEnd() + StringTable.Decode(-430502782);
    }
}
