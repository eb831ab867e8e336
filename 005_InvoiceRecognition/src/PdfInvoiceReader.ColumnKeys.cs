/*
 * Maps one header cell's text to a column key by testing it against each label list in
 * rules.Table. It also has small helpers for comparing text lists, checking a group's lines for
 * amounts in a column, and turning empty strings into null.
 */
using System.Collections.Generic;
using System.Linq;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    private string MatchColumnKey(string headerText)
    {
        var headerTexts = new List<string> { headerText };
        // Order matters: the first candidate whose labels match wins, so the earlier entries take
        // priority over later ones.
        var columnCandidates = new[]
        {
            (StringTable.Decode(-430501285), rules.Table.Discount),
            (StringTable.Decode(-430501276), rules.Table.PriceUnit),
            (StringTable.Decode(-430503436), rules.Table.Unit),
            (StringTable.Decode(-430501265), rules.Table.VatLabels),
            (StringTable.Decode(-430503460), rules.Table.LineTotal),
            (StringTable.Decode(-430503477), rules.Table.UnitPrice),
            (StringTable.Decode(-430503487), rules.Table.Quantity),
            (StringTable.Decode(-430501255), rules.Table.Name),
            (StringTable.Decode(-430501246), rules.Table.Pos),
        };
        foreach (var (columnKey, columnLabels) in columnCandidates)
        {
            if (FindColumnIndex(headerTexts, columnLabels, null) is not null)
            {
                return columnKey;
            }
        }

        // An empty string means no label list matched.
        return string.Empty;
    }

    private static bool TextListsEqual(IReadOnlyList<string> left, IReadOnlyList<string> right)
    {
        // The count check is needed because Zip stops at the shorter list, which would let a
        // prefix count as equal.
        return left.Count == right.Count
               && left.Zip(right).All(DelegateCache.Instance.TextsEquivalent);
    }

    private static bool HasLineAtIndex(TextBlockGroup group, int index)
    {
        var checker = new AmountCellChecker { columnIndex = index };
        // Lines counted by GetLeadingSkip are ignored before checking.
        return group.Lines.Skip(group.GetLeadingSkip()).Any(checker.HasAmountInColumn);
    }

    private static string? NullIfEmpty(string value)
    {
        return value.Length == 0 ? null : value;
    }
}
