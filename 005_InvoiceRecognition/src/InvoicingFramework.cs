/*
 * Supplies the PDF invoice reader with small predicate and projection helpers for LINQ queries
 * over rows, words and extracted lines. One shared instance holds methods that use no instance
 * state. Most of the other classes hold a few values, such as a row, a region, a column band or
 * row-index limits, that the reader sets before passing one of their methods as a delegate. Some
 * of them keep that delegate in a field so it is built only once. InvoiceFields declares private
 * fields for extracted invoice text plus a line number and an optional bounding box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using InvoiceCore;

using PdfParserLibrary.DocumentModel;

namespace InvoiceRecognition
{
    public sealed partial class PdfInvoiceReader
    {
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Single shared object whose methods read no instance fields, so any caller can use it
            /// without set-up.
            /// </summary>
            public static readonly DelegateCache Instance = new();

            /// <summary>
            /// Uses string equality, so the match is ordinal and case-sensitive against the decoded
            /// text.
            /// </summary>
            internal bool IsFirstItemMarker(ValueTuple<string, string, string, VisualRow> entry)
            {
                return entry.Item1 == StringTable.Decode(-430503887);
            }

            /// <summary>
            /// TaxRate is nullable, so a missing rate compares unequal to 0m and returns false
            /// here; HasNoTaxRate covers that case.
            /// </summary>
            internal bool IsZeroTaxRate(InvoiceLine line)
            {
                return line.TaxRate == 0m;
            }

            /// <summary>
            /// Decimal equality ignores scale, so a second value of 0.00m counts as zero just like
            /// 0m.
            /// </summary>
            internal bool IsZeroSecondAmount(ValueTuple<decimal, decimal> pair)
            {
                return pair.Item2 == 0m;
            }

            internal bool HasNoTaxRate(InvoiceLine line)
            {
                return !line.TaxRate.HasValue;
            }

            internal string GetFirstItem(ValueTuple<string, string, string, VisualRow> entry)
            {
                return entry.Item1;
            }

            /// <summary>
            /// Builds a label from the first item, a decoded separator and the shortened third
            /// item.
            /// </summary>
            internal string DescribeEntry(ValueTuple<string, string, string, VisualRow> entry)
            {
                return entry.Item1 + StringTable.Decode(-430503879) + Shorten(entry.Item3);
            }

            internal bool MentionsCashDiscount(VisualRow row)
            {
                return CashDiscountTerms.Mentions(row.Text);
            }

            /// <summary>
            /// Both tests run on the same row text: a row that mentions cash-discount terms but
            /// fails the pattern is rejected.
            /// </summary>
            internal bool MentionsCashDiscountWithPercent(VisualRow row)
            {
                return CashDiscountTerms.Mentions(row.Text) && Regex.IsMatch(row.Text, StringTable.Decode(-430503872));
            }

            /// <summary>
            /// The percent uses a fixed format string and formatCulture, so the decimal separator
            /// does not depend on the thread culture; the days value sits between two decoded
            /// pieces of text.
            /// </summary>
            internal string FormatCashDiscount(CashDiscount discount)
            {
                return $"{discount.Percent.ToString(StringTable.Decode(-430503857), formatCulture)}{StringTable.Decode(-430503848)}{discount.Days}{StringTable.Decode(-430503828)}";
            }

            internal double GetFontSize(PdfWord word)
            {
                return word.FontSize;
            }

            /// <summary>
            /// Returns the same list typed as a sequence, so enumerating it later reflects any
            /// changes made to the list after this call.
            /// </summary>
            internal IEnumerable<PdfWord> AsWordSequence(List<PdfWord> words)
            {
                return words;
            }

            /// <summary>
            /// A word counts as an amount only when ParseAmount yields a value for its text.
            /// </summary>
            internal bool IsAmountWord2(PdfWord word)
            {
                return PageText.ParseAmount(word.Text).HasValue;
            }
        }

        /// <summary>
        /// Holds one region and joins the text of those row words whose centre point lies inside
        /// it.
        /// </summary>
        private sealed class RegionTextCapture
        {
            public RegionRule region;
            public Func<PdfWord, bool> wordPredicate;

            internal string TextInRegion(VisualRow row)
            {
                // On first use the null-coalescing assignment stores IsWordInRegion in
                // wordPredicate, and later calls reuse that delegate; a predicate assigned from
                // outside beforehand is used instead.
                return row.TextOf(row.Words.Where(wordPredicate ?? (wordPredicate = IsWordInRegion)));
            }

            internal bool IsWordInRegion(PdfWord word)
            {
                return region.Contains(word.CenterX, word.CenterY);
            }
        }

        private sealed class ContinuationContext
        {
            public double tolerance;
            public ColumnBand band;

            /// <summary>
            /// Reads the first and last words as the row's horizontal ends, so an empty list
            /// throws. The left slack grows with tolerance, while the right slack is a fixed 2.
            /// Example: minX 100, maxX 200, tolerance 3 means a row from x 50 ending at right 95
            /// spans, because 95 &gt; 94 and 50 &lt; 202.
            /// </summary>
            internal bool SpansColumnBand(List<PdfWord> words)
            {
                return words[words.Count - 1].Box.Right > band.minX - 2d * tolerance
                    && words[0].Box.X < band.maxX + 2d;
            }
        }

        private sealed class PrepaidHeaderScope
        {
            /// <summary>
            /// Nullable anchor; IsAfterAnchor reads Value, so it throws InvalidOperationException
            /// while anchor is null.
            /// </summary>
            public ValueTuple<VisualRow, int, int>? anchor;
            public Func<VisualRow, bool> rowPredicate;

            /// <summary>
            /// Strictly after: the anchor row itself is excluded.
            /// </summary>
            internal bool IsAfterAnchor(VisualRow row)
            {
                return row.Index > anchor.Value.Item1.Index;
            }
        }

        private sealed class BuyerBlockState
        {
            public VisualRow anchorRow;
            public BuyerRules buyerRules;
            public Func<VisualRow, bool> rowPredicate;
            public Func<PdfWord, bool> wordPredicate;

            internal bool IsBelowAnchorRow(VisualRow row)
            {
                return row.Index > anchorRow.Index;
            }

            /// <summary>
            /// Tests only the horizontal extent, inclusive at both edges; unlike IsInBuyerBox, the
            /// vertical position is ignored.
            /// </summary>
            internal bool IsWithinBuyerColumn(PdfWord word)
            {
                return word.CenterX >= buyerRules.X && word.CenterX <= buyerRules.X + buyerRules.Width;
            }
        }

        private sealed partial class RowLabelTest
        {
            public VisualRow row;

            /// <summary>
            /// The match positions are discarded, and only whether the label occurs in the row
            /// matters.
            /// </summary>
            internal bool MatchesRowLabel(string label)
            {
                int start, end;
                return PageText.TryMatchLabel(row, label, out start, out end);
            }

            internal bool MatchesRowLabelAlias(string label)
            {
                int start, end;
                return PageText.TryMatchLabel(row, label, out start, out end);
            }

            internal bool MatchesRowLabelVariant(string label)
            {
                int start, end;
                return PageText.TryMatchLabel(row, label, out start, out end);
            }
        }

        private sealed class LabelRowMatcher
        {
            public VisualRow row;

            internal bool MatchesLabelInRow(string label)
            {
                int start, end;
                return PageText.TryMatchLabel(row, label, out start, out end);
            }
        }

        private sealed class ColumnBand
        {
            public double minX;
            public double maxX;

            /// <summary>
            /// Allows 2 units outside each edge. Example: with minX 100 and maxX 200, a centre at
            /// 98 or 202 passes, but 97.9 fails.
            /// </summary>
            internal bool IsWithinColumnBand(PdfWord word)
            {
                return word.CenterX >= minX - 2d && word.CenterX <= maxX + 2d;
            }
        }

        private sealed class RowIndexBand
        {
            public int startIndex;
            public int endIndex;
            public Func<VisualRow, bool> rowPredicate;

            /// <summary>
            /// Both limits are exclusive. With startIndex 3 and endIndex 7 only rows 4, 5 and 6
            /// pass, and when endIndex is at most startIndex + 1 no row passes.
            /// </summary>
            internal bool IsBetween(VisualRow row)
            {
                return row.Index > startIndex && row.Index < endIndex;
            }
        }

        private sealed class LineContext
        {
            public InvoiceFields key;
            public string normalizedText;

            /// <summary>
            /// Squash and Norm are applied to both sides, so the reference and the label are
            /// compared in the same reduced form.
            /// </summary>
            internal bool ContainsSquashedText(string label)
            {
                return PageText.Squash(key.Reference).Contains(PageText.Squash(label));
            }

            internal bool ContainsNormalizedText(string text)
            {
                return normalizedText.Contains(PageText.Norm(text));
            }

            internal bool KeyTextContainsNormalized(string text)
            {
                return PageText.Norm(key.Reference).Contains(PageText.Norm(text));
            }
        }

        private sealed class InvoiceTypeMatcher
        {
            public string normalizedText;

            internal bool ContainsNormalizedLabel(string value)
            {
                return normalizedText.Contains(PageText.Norm(value));
            }

            internal bool ContainsNormalizedAlias(string value)
            {
                return normalizedText.Contains(PageText.Norm(value));
            }

            internal bool ContainsNormalizedValue(string value)
            {
                return normalizedText.Contains(PageText.Norm(value));
            }
        }

        private sealed class BuyerBoxFilter
        {
            public BuyerRules buyerRules;

            /// <summary>
            /// Inclusive on all four edges of the buyer rectangle, using the word's centre point.
            /// </summary>
            internal bool IsInBuyerBox(PdfWord word)
            {
                return word.CenterX >= buyerRules.X && word.CenterX <= buyerRules.X + buyerRules.Width
                    && word.CenterY >= buyerRules.Y && word.CenterY <= buyerRules.Y + buyerRules.Height;
            }
        }

        private sealed class RegionScope
        {
            public RegionRule region;
            public Func<PdfWord, bool> wordPredicate;

            internal bool IsInRegion(PdfWord word)
            {
                return region.Contains(word.CenterX, word.CenterY);
            }
        }

        private sealed class BelowRowAndLeftFilter
        {
            public VisualRow referenceRow;
            public double maxCenterX;
            public Func<VisualRow, bool> rowPredicate;
            public Func<PdfWord, bool> wordPredicate;

            internal bool IsBelowReferenceRow(VisualRow row)
            {
                // Strictly below: the reference row itself is excluded.
                return row.Index > referenceRow.Index;
            }

            internal bool IsLeftOfLimit(PdfWord word)
            {
                return word.CenterX < maxCenterX;
            }
        }

        private sealed class PatternWordFilter
        {
            public double maxCenterX;

            internal bool IsPatternWordLeftOfLimit(PdfWord word)
            {
                // The decoded pattern is tested first, and only a matching word is then checked
                // against the horizontal limit.
                return Regex.IsMatch(word.Text, StringTable.Decode(-430503935)) && word.CenterX < maxCenterX;
            }
        }

        private sealed class RowContext
        {
            public VisualRow row;

            internal bool MatchesLabel(string label)
            {
                int start, end;
                return PageText.TryMatchLabel(row, label, out start, out end);
            }
        }

        private sealed class HeaderWordTest
        {
            public List<string>[] roleWordLists;
            public PdfInvoiceReader reader;

            /// <summary>
            /// Checks three tests in order and stops at the first hit: a fixed set of tokens, the
            /// role word lists through WordContext, then the table rules.
            /// </summary>
            internal bool IsHeaderWord(PdfWord word)
            {
                WordContext context = new WordContext();
                context.word = word;
                // Trailing periods and colons are trimmed after normalising, so "%." or "€:" still
                // match the fixed tokens.
                string text = PageText.Norm(context.word.Text).TrimEnd('.', ':');
                bool isKnownToken = text == "%"
                    || text == "€"
                    || text == StringTable.Decode(-430503802)
                    || text == StringTable.Decode(-430503792)
                    || text == StringTable.Decode(-430503782)
                    || text == StringTable.Decode(-430503770)
                    || text == StringTable.Decode(-430503755)
                    || text == StringTable.Decode(-430503748);
                // The rules lookup is given the raw word text, not the trimmed form used by the
                // fixed-token test.
                return isKnownToken
                    || roleWordLists.Any(context.AnyTextMatches)
                    || reader.rules.Table.RoleOf(context.word.Text) != null;
            }
        }

        private sealed class ColumnIndexMatcher
        {
            public int columnIndex;

            internal bool IsInColumn(LayoutNode node)
            {
                // Exact match on the node's column index.
                return node.ColumnIndex == columnIndex;
            }
        }

        private sealed class PageRowFilter
        {
            public ValueSource source;
            public double centerY;

            /// <summary>
            /// The row must be on the source's page with centerY inside its vertical extent, edges
            /// included. Example: Box.Y 500 and Height 12 accept centerY 506 and 512 but reject
            /// 512.1.
            /// </summary>
            internal bool IsOnSourceRowBand(VisualRow row)
            {
                return row.Page == source.Page
                    && row.Box.Y <= centerY
                    && centerY <= row.Box.Y + row.Box.Height;
            }
        }

        private sealed class SkipPatternContext
        {
            public InvoiceFields block;

            internal bool ContainsNormalizedBlockText(string text)
            {
                return PageText.Norm(block.Reference).Contains(PageText.Norm(text));
            }

            internal bool ContainsSquashedBlockText(string label)
            {
                return PageText.Squash(block.Reference).Contains(PageText.Squash(label));
            }
        }

        private sealed class VisualRowLabelTest
        {
            public VisualRow row;

            internal bool MatchesVisualRowLabel(string label)
            {
                int start, end;
                return PageText.TryMatchLabel(row, label, out start, out end);
            }
        }

        private sealed class AmountCellChecker
        {
            public int columnIndex;

            internal bool HasAmountInColumn(PageContent row)
            {
                // The bound is checked first, so a row with too few items is reported as having no
                // amount instead of throwing; the cell text is trimmed before parsing.
                return columnIndex < row.Items.Count
                    && PageText.ParseAmount(row.Items[columnIndex].GetText().Trim()).HasValue;
            }
        }

        private sealed class RowCandidate
        {
            public VisualRow row;

            internal bool MatchesLabel(string label)
            {
                int start, end;
                return PageText.TryMatchLabel(row, label, out start, out end);
            }
        }

        private sealed class AllowanceRowContext
        {
            public VisualRow row;

            internal bool MatchesLabel(string label)
            {
                int start, end;
                return PageText.TryMatchLabel(row, label, out start, out end);
            }

            internal bool MatchesAlternateLabel(string label)
            {
                int start, end;
                return PageText.TryMatchLabel(row, label, out start, out end);
            }
        }

        private sealed class AfterLineWordFilter
        {
            public double maxCenterX;
            public Func<PdfWord, bool> wordPredicate;

            /// <summary>
            /// Strictly left of the bound, so a word centred exactly on maxCenterX is excluded.
            /// </summary>
            internal bool IsLeftOfBound(PdfWord word)
            {
                return word.CenterX < maxCenterX;
            }
        }

        private sealed partial class InvoiceFields : IEquatable<InvoiceFields>
        {
            private string number;
            private string dateText;
            private string dueDate;
            private string currency;
            private string taxText;
            private string currencyText;
            private string total;
            private string noteText;
            private string paymentTerms;
            /// <summary>
            /// Plain int, so it reads 0 until assigned; boundingBox is nullable, which keeps a
            /// missing box distinct from an empty rectangle.
            /// </summary>
            private int lineNumber;
            private Rect? boundingBox;
            private string headerText;
            private string footerText;
        }
    }
}
