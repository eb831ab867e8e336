using System.Collections.Generic;
using System.Linq;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    private string MatchColumnKey(string headerText)
    {
        var headerTexts = new List<string> { headerText };
        var columnCandidates = new[]
        {
            (StringTable.Decode(-430501285), dje_z3AJMAK3J_ejd.Table.Discount),
            (StringTable.Decode(-430501276), dje_z3AJMAK3J_ejd.Table.PriceUnit),
            (StringTable.Decode(-430503436), dje_z3AJMAK3J_ejd.Table.Unit),
            (StringTable.Decode(-430501265), dje_z3AJMAK3J_ejd.Table.Vat),
            (StringTable.Decode(-430503460), dje_z3AJMAK3J_ejd.Table.LineTotal),
            (StringTable.Decode(-430503477), dje_z3AJMAK3J_ejd.Table.UnitPrice),
            (StringTable.Decode(-430503487), dje_z3AJMAK3J_ejd.Table.Quantity),
            (StringTable.Decode(-430501255), dje_z3AJMAK3J_ejd.Table.Name),
            (StringTable.Decode(-430501246), dje_z3AJMAK3J_ejd.Table.Pos),
        };
        foreach (var (columnKey, columnLabels) in columnCandidates)
        {
            if (FindColumnIndex(headerTexts, columnLabels, null) is not null)
            {
                return columnKey;
            }
        }

        return string.Empty;
    }

    private static bool TextListsEqual(IReadOnlyList<string> left, IReadOnlyList<string> right)
    {
        return left.Count == right.Count
               && left.Zip(right).All(DelegateCache.Instance.TextsEquivalent);
    }

    private static bool HasLineAtIndex(TextBlockGroup group, int index)
    {
        var checker = new AmountCellChecker { columnIndex = index };
        return group.Lines.Skip(group.GetLeadingSkip()).Any(checker.HasAmountInColumn);
    }

    private static string? NullIfEmpty(string value)
    {
        return value.Length == 0 ? null : value;
    }
}
