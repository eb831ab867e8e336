/*
 * Small predicate holders nested in PdfInvoiceReader for matching words, rows, header cells and
 * cash discounts. Each keeps the values its test needs in public fields, which the caller sets
 * before passing a method such as IsNearAnchorX or MatchesLabel to a LINQ call like Any or Select.
 * HeaderBuilder is the one with more steps: AddColumn records each recognised column's bounds and
 * name, and BuildHeaders then turns every cell into a TableHeaderCell.
 */
using InvoiceCore;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    private sealed class ColumnMatcher
    {
        public int columnIndex;
        public HeaderBuilder builder;

        internal bool MatchesHeader(string text)
        {
            // Compares the cell at columnIndex in the shared builder's cells list, so columnIndex
            // must be a valid index there.
            return IsHeaderMatch(builder.cells[columnIndex].GetText(), text);
        }
    }

    private sealed partial class RowLabelTest
    {
        internal bool MatchesLabel(string label)
        {
            // The two out values are discarded, so only whether the label is found in the row
            // counts.
            return PageText.TryMatchLabel(row, label, out _, out _);
        }
    }

    private sealed class RowLabelCheck
    {
        public VisualRow row;

        internal bool MatchesLabel(string label)
        {
            return PageText.TryMatchLabel(row, label, out _, out _);
        }
    }

    private sealed class CandidateFilter
    {
        public LabelRule rule;
        public Func<VisualRow, int, int, bool> candidatePredicate;

        internal bool IsCandidate(VisualRow row, int start, int end)
        {
            // A span is a candidate only if it does not start inside prose and is not a
            // continuation of one of the rule's labels.
            return !PageText.IsProse(row, start) && !PageText.IsLabelContinuation(row, rule.Labels, start, end);
        }
    }

    private sealed class CashDiscountMatcher
    {
        public int days;
        public DateTime baseDate;
        public DateTime targetDate;

        internal bool MatchesDays(CashDiscount discount)
        {
            return discount.Days == days;
        }

        internal bool MatchesDueDate(CashDiscount discount)
        {
            // DateTime equality compares ticks, so the time of day must match too: baseDate plus
            // 14 days equals targetDate only when both carry the same time.
            return baseDate.AddDays(discount.Days) == targetDate;
        }
    }

    private sealed class WordContext
    {
        public PdfWord word;
        public Func<string, bool> textPredicate;

        internal bool AnyTextMatches(List<string> texts)
        {
            // The first call stores a TextMatches delegate in textPredicate, and later calls reuse
            // it unless a caller has already set another predicate.
            return texts.Any(textPredicate ?? (textPredicate = TextMatches));
        }

        internal bool TextMatches(string text)
        {
            return IsHeaderMatch(word.Text, text);
        }
    }

    private sealed class AddressSkipLabelTest
    {
        public string prefix;

        internal bool StartsWithLabel(string label)
        {
            // Only the label goes through PageText.Norm, so prefix is compared exactly as given.
            return prefix.StartsWith(PageText.Norm(label));
        }
    }

    private sealed class HorizontalOverlapFilter
    {
        public PdfWord word;

        internal bool OverlapsSpan(ColumnLabel column)
        {
            // Overlap is the smaller right edge minus the larger left edge, with the column
            // spanning GetX() to GetY(). For a column from 100 to 150 and a word from 140 to 200,
            // that is 150 − 140 = 10, which counts as overlap, while mere touching gives 0 and
            // does not.
            return Math.Min(column.GetY(), word.Box.Right) - Math.Max(column.GetX(), word.Box.X) > 0d;
        }
    }

    private sealed class HeaderBuilder
    {
        public Dictionary<string, (double, double)> columnBounds;
        public List<ColumnLabel> cells;
        public Dictionary<int, string> columnNames;
        public string firstColumnText;
        public string[] columnKinds;
        public string[] columnLabels;

        internal void AddColumn(int index, string name)
        {
            // A repeated name overwrites the earlier bounds, so the last column added with that
            // name wins.
            columnBounds[name] = (cells[index].GetX(), cells[index].GetY());
            columnNames[index] = name;
            if (name == StringTable.Decode(-430503477))
            {
                firstColumnText = cells[index].GetText();
            }
        }

        internal List<TableHeaderCell> BuildHeaders()
        {
            return cells.Select((cell, index) => CreateHeaderCell(cell, index)).ToList();
        }

        internal TableHeaderCell CreateHeaderCell(ColumnLabel cell, int index)
        {
            // A cell with the special kind takes that kind as its name; otherwise it gets the name
            // from AddColumn, or an empty string if none. The last argument is true whenever any
            // kind is set, so columnKinds and columnLabels must be at least as long as cells.
            return new TableHeaderCell(
                cell.GetText(),
                columnKinds[index] == StringTable.Decode(-430503813)
                    ? StringTable.Decode(-430503813)
                    : columnNames.GetValueOrDefault(index, string.Empty),
                columnLabels[index] ?? string.Empty,
                columnKinds[index] != null);
        }
    }

    private sealed record LabelMatch(VisualRow Row, int Index, decimal? Amount);

    private sealed class LabelContext
    {
        public VisualRow row;

        internal bool HasWordNear((string, double, double) anchor)
        {
            var filter = new AnchorFilter();
            filter.anchor = anchor;
            return row.Words.Any(filter.IsNearAnchorX);
        }
    }

    private sealed class BuyerReadState
    {
        public BuyerRules rules;
        public Func<PdfWord, bool> insideBoxPredicate;

        internal bool IsInsideBox(PdfWord word)
        {
            return word.CenterX >= rules.X && word.CenterX <= rules.X + rules.Width
                && word.CenterY >= rules.Y && word.CenterY <= rules.Y + rules.Height;
        }
    }

    private sealed class AnchorFilter
    {
        public (string, double, double) anchor;

        internal bool IsNearAnchorX(PdfWord word)
        {
            // Only X is checked, with a strict tolerance: for an anchor at 100, a word at 102.9
            // matches and one at 103 does not.
            return Math.Abs(word.Box.X - anchor.Item2) < 3d;
        }
    }

    private sealed class AmountColumnFilter
    {
        public VisualRow row;
        public double[] bounds;

        internal bool MatchesLabel(string label)
        {
            return PageText.TryMatchLabel(row, label, out _, out _);
        }

        internal bool HasAmountLeftOfBound(PdfWord word)
        {
            // A word qualifies only if its text parses as an amount and its centre lies left of
            // bounds[1], so bounds needs at least two entries.
            return PageText.ParseAmount(word.Text).HasValue && word.CenterX < bounds[1];
        }
    }

    private sealed partial class ReaderState
    {
        public int LowerRowIndex;
        public int UpperRowIndex;
        public PdfInvoiceReader Reader;
    }
}
