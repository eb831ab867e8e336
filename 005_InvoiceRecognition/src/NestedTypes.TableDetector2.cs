using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PdfParserLibrary.DocumentModel;

internal sealed partial class TableDetector2
{
    /// <summary>A number as cells hold it: optional sign, digit groups, decimals, trailing minus or percent.</summary>
    [GeneratedRegex(@"^[-+−]?\d+(?:[.,' ]\d{3})*(?:[.,]\d+)?[-%]?$")]
    private static partial Regex NumberPattern();

    /// <summary>A hit weighs by its characters.</summary>
    private static int GetHitSize(SearchHit hit) => hit.Label.Length;

    private static int GetCountedSize(SearchHit hit) => hit.Label.Length;

    /// <summary>How far the values lie apart: largest minus smallest.</summary>
    private static double Spread(IEnumerable<double> values)
    {
        var list = values.ToList();
        return list.Count == 0 ? 0 : list.Max() - list.Min();
    }

    private sealed partial class DelegateCache
    {
        public static Func<TextBlock, bool> IsCellHidden;
        public static Func<TextBlock, bool> IsCellLocked;
        public static Func<TextBlock, bool> IsCellReadOnly;
        public static Func<TextBlock, int> CellIndex;
        public static Func<int, int> OffsetInt;

        internal string GetBlockText(TextBlock block) => block.JoinText().Trim();

        internal bool IsNotBlank(string text) => !string.IsNullOrWhiteSpace(text);

        /// <summary>A value that is more than a dash, dot or other filler.</summary>
        internal bool IsMeaningful(string text) => text.Any(char.IsLetterOrDigit);

        internal bool IsNumberText(string text) => InvoiceRecognition.PageText.ParseAmount(text).HasValue;

        internal bool IsDateText(string text) => InvoiceRecognition.PageText.ParseDate(text).HasValue;

        internal bool HasMixedContent(string text) => text.Any(char.IsLetter) && text.Any(char.IsDigit);

        internal bool IsValidCell(TextBlock block) => !block.IsEmpty();

        internal int SumBlockEntries(TextBlock block) => block.Runs.Sum(line => line.Items.Count);

        internal int PassThroughCount(int count) => count;

        internal int CountBlockEntries(TextLine line) => line.Items.Count;

        internal int CountBlockItems(TextLine line) => line.Items.Count;

        internal bool HasContent(TextBlock block) => !block.IsEmpty();

        /// <summary>A cell of two or more letters in a row, which no number or date cell holds.</summary>
        internal bool MatchesTrimmedText(TextBlock block) => block.MatchesWordPattern();

        /// <summary>Characters of a cell, to take the median cell length.</summary>
        internal int SumBlockCounts(TextBlock block) => block.Runs.Sum(line => line.Items.Sum(hit => hit.Label.Length));

        internal int IdentityKey(int value) => value;

        internal double GetGroupWidth(Region region) => region.GetBounds().Height;

        internal double GetGroupOffset(Region region) => region.GetBounds().Height;

        internal double GetGroupLeft(Region region) => region.GetBounds().Height;

        internal Rect GetGroupBounds(Region region) => region.GetBounds();

        internal IEnumerable<SearchHit> ListGroupFragments(Region region) => region.GetSortedDescendants();

        internal IEnumerable<SearchHit> ListTaggedFragments(Region region) => region.GetSortedDescendants();

        internal IEnumerable<SearchHit> ListGroupSegments(Region region) => region.GetSortedDescendants();

        internal IEnumerable<SearchHit> ListGroupParts(Region region) => region.GetSortedDescendants();

        internal IEnumerable<SearchHit> ListGroupChunks(Region region) => region.GetSortedDescendants();

        internal IEnumerable<SearchHit> ListRowChunks(Region region) => region.GetSortedDescendants();

        internal IEnumerable<SearchHit> ListGroupItems(Region region) => region.GetSortedDescendants();

        internal IEnumerable<SearchHit> GetRegionHits(Region region) => region.GetSortedDescendants();

        internal Rect GetChunkBox(SearchHit hit) => hit.Area;

        internal Rect GetChunkArea(SearchHit hit) => hit.Area;

        internal Rect GetChunkSpan(SearchHit hit) => hit.Area;

        internal Rect GetChunkRect(SearchHit hit) => hit.Area;

        internal Rect GetChunkBounds(SearchHit hit) => hit.Area;

        internal Rect GetItemInnerBounds(SearchHit hit) => hit.Area;

        internal Rect GetItemOuterBounds(SearchHit hit) => hit.Area;

        internal double GetChunkLeft(SearchHit hit) => hit.Area.X;

        internal double GetChunkMidpoint(SearchHit hit) => hit.Area.X + hit.Area.Width / 2;

        internal bool ChunkContainsDigit(SearchHit hit) => hit.Label.Any(char.IsDigit);

        /// <summary>A row holding a number (a position, quantity or amount).</summary>
        internal bool IsTaggedRegion(Region region) => region.GetSortedDescendants().Any(ChunkContainsDigit);

        internal bool IsNotNumericGroup(Region region) => !IsTaggedRegion(region);

        internal bool IsNotNumericSet(Region region) => !IsTaggedRegion(region);

        internal bool PassFlag(bool flag) => flag;

        internal Rect GetLineBounds(PageContent row) => row.Bounds;

        internal bool IsWordNonEmpty(TextBlock block) => !block.IsEmpty();

        internal bool IsWordPresent(TextBlock block) => !block.IsEmpty();

        internal bool IsTextWord(TextBlock block) => block.MatchesWordPattern();

        /// <summary>A word holding a digit; a header line has few of them.</summary>
        internal bool IsSelectedHit(SearchHit hit) => hit.Label.Any(char.IsDigit);

        internal double GetWordRight(TextBlock block) => block.Bounds.Right;

        internal bool StartsLowercase(TextBlock block)
        {
            string text = block.JoinText().TrimStart();
            return text.Length > 0 && char.IsLower(text[0]);
        }
    }
}
