using InvoiceRecognition;
using System.Linq;
using System;
using System.Collections.Generic;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnAssigner
{
    private sealed class DelegateCache
    {
        public static readonly DelegateCache Instance = new();

        internal int GetElementSequence(FormField2 field) => field.GetPage();

        internal double GetElementTop(FormField2 field) => field.GetQuad().Y;

        internal double GetElementLeft(FormField2 field) => field.GetQuad().X;

        /// <summary>Body elements (no header or footer) of a page.</summary>
        internal bool IsGenericBlock(ElementBase element) => element.GetStyle() is null;

        internal bool IsUnspecifiedBlock(ElementBase element) => element.GetStyle() is null;

        internal double GetBlockBottom(ElementBase element) => element.Bounds2.Bottom;

        internal double GetBlockY(ElementBase element) => element.Bounds2.Y;

        internal bool IsVisibleWord(TextBlock block) => !block.IsIgnored();

        internal bool IsUnflaggedWord(TextBlock? block) => block is not null && !block.IsIgnored();

        // Cell texts compared across pages: trimmed, case and inner spaces folded.
        internal string GetNormalizedWordText(TextBlock block) => PageText.Squash(block.GetText());

        internal string GetFoldedWordText(TextBlock block) => PageText.Squash(block.GetText());

        internal string GetSearchWordText(TextBlock block) => PageText.Squash(block.GetText());

        internal string GetCanonicalWordText(TextBlock block) => PageText.Squash(block.GetText());

        internal List<ElementBase> GetChildBlocks(LayoutNode node) => node.GetChildren();

        internal double GetSampleValue(Heading block) => block.FontSize;

        internal double GetSortValue(double value) => value;

        internal (int, bool) GetGroupKeyPair(IGrouping<(int, bool), Heading> group) => group.Key;

        internal int GetGroupSampleCount(IGrouping<(int, bool), Heading> group) => group.Count();

        internal int GetFirstKeyPart((int, bool) key) => key.Item1;

        internal bool GetSecondKeyPart((int, bool) key) => key.Item2;

        internal Rect GetWordBounds(TextBlock block) => block.Bounds;

        internal double GetRectLeft(Rect rect) => rect.X;

        internal double GetRectRight(Rect rect) => rect.Right;
    }

    /// <summary>Font-size ranks and emphasis of the formatted blocks while heading levels are assigned.</summary>
    private sealed class ClusterState
    {
        public ColumnAssigner Owner;
        public Dictionary<double, int> RankByValue;
        public Dictionary<(int, bool), int> CountByKey;

        internal (int, bool) GetSampleKey(Heading block) => (RankByValue[block.FontSize], block.GetVisible());

        /// <summary>A size and emphasis that few blocks share marks a heading level.</summary>
        internal bool IsSignificantKey((int, bool) key)
            => CountByKey[key] <= Math.Max(1, CountByKey.Values.Sum() * Owner.options.GetRatio09());
    }
}
