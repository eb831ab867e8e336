/*
 * Groups of baselines and columns are reduced to bounds and anchor positions, tested for whether
 * two such summaries may merge, and gathered back by cluster number. ComputeBounds builds the
 * five-part summary that CanMerge compares: the two lists, the lowest origin, the highest extent,
 * and the clustered leading edges of the columns. CanMerge and GetPageColumns pass their inputs to
 * small context objects whose methods serve as LINQ predicates. Selector delegates are created on
 * first use and kept in static fields of DelegateCache, bound to its shared instance.
 */
using PdfParserLibrary.DocumentModel;

internal sealed partial class TableDetector
{
    private sealed partial class ClusterContext
    {
        /// <summary>
        /// Item3 is the smaller of the lowest baseline origin and the lowest column origin, and
        /// Item4 is the larger of the two highest extents. Enumerable Min and Max throw on an empty
        /// sequence, so both lists must hold at least one item.
        /// </summary>
        internal (List<Baseline>, List<Column>, double, double, List<double>) ComputeBounds((List<Baseline>, List<Column>) group)
        {
            return (
                group.Item1,
                group.Item2,
                Math.Min(
                    group.Item1.Min(DelegateCache.WordMinSelector ??= DelegateCache.Instance.BaselineOrigin),
                    group.Item2.Min(DelegateCache.LineMinSelector ??= DelegateCache.Instance.ColumnOrigin)),
                Math.Max(
                    group.Item1.Max(DelegateCache.WordMaxSelector ??= DelegateCache.Instance.BaselineExtent),
                    group.Item2.Max(DelegateCache.LineMaxSelector ??= DelegateCache.Instance.ColumnExtent)),
                Detector.ClusterValues(group.Item2.Select(DelegateCache.LineWeight ??= DelegateCache.Instance.ColumnLeadingEdge)));
        }

        internal bool CanMerge(
            (List<Baseline>, List<Column>, double, double, List<double>) lineData,
            (List<Baseline>, List<Column>, double, double, List<double>) frame)
        {
            var state = new AnchorMatchContext();
            state.Parent = this;
            state.LineData = lineData;

            // The larger start minus the smaller end is the distance between the two spans. With
            // spans 0..10 and 15..30 it is 15 - 10 = 5, and the merge is refused only if 5 exceeds
            // the configured maximum gap. Overlapping spans give a negative value and pass this
            // test.
            if (Math.Max(state.LineData.Item3, frame.Item3) - Math.Min(state.LineData.Item4, frame.Item4) > Detector._settings.GetMaxGap())
                return false;

            // Counts the frame anchors that lie within tolerance of at least one lineData anchor;
            // several frame anchors may match the same lineData anchor.
            var matchCount = frame.Item5.Count(state.IsNearAnchor);
            // At least two anchors must match, and the matches must cover half of the shorter
            // anchor list. With 4 and 6 anchors, 2 matches pass. With 8 and 8 anchors, 4 matches
            // are needed.
            return matchCount >= 2 && !(matchCount * 2 < Math.Min(state.LineData.Item5.Count, frame.Item5.Count));
        }

        internal (List<Baseline>, List<Column>) GetPageColumns(int value)
        {
            var match = new IndexMatchContext();
            match.Config = this;
            match.Value = value;

            // This Where overload passes each group's position, so indexes must run parallel to
            // ColumnGroups, with one cluster number per group.
            var matchingGroups = ColumnGroups.Where(match.MatchesAt).ToList();

            return (
                matchingGroups.SelectMany(DelegateCache.ColumnWords ??= DelegateCache.Instance.GetBaselines).ToList(),
                matchingGroups.SelectMany(DelegateCache.ColumnLines ??= DelegateCache.Instance.GetColumns).ToList());
        }
    }

    /// <summary>Tests a position against the anchors of one column group.</summary>
    private sealed class AnchorMatchContext
    {
        public ClusterContext Parent;
        public (List<Baseline>, List<Column>, double, double, List<double>) LineData;

        /// <summary>
        /// The distance test is inclusive, so an anchor exactly tolerance away still counts. An
        /// empty anchor list matches nothing.
        /// </summary>
        internal bool IsNearAnchor(double value) => LineData.Item5.Any(anchor => Math.Abs(anchor - value) <= Parent.tolerance);
    }

    /// <summary>Selects the column groups that fell into one cluster.</summary>
    private sealed class IndexMatchContext
    {
        public ClusterContext Config;
        public int Value;

        /// <summary>
        /// The group argument is ignored; only its position is looked up in the parent's indexes.
        /// </summary>
        internal bool MatchesAt((List<Baseline>, List<Column>, double, double, List<double>) group, int index) => Config.indexes[index] == Value;
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
        public static Func<Baseline, double> WordLeftEdge;
        public static Func<Baseline, double> WordRightEdge;
        public static Func<Baseline, double> WordTopEdge;
        public static Func<double, double, double, Baseline> CreateWord;
        public static Func<Column, double> LineLeftEdge;
        public static Func<Column, double> LineRightEdge;
        public static Func<Column, double> LineTopEdge;
        public static Func<double, double, double, Column> CreateLine;
        public static Func<TextLine, double> ClusterWeight;
        public static Func<double, double> ScaleValue;
        public static Func<Baseline, double> WordMinSelector;
        public static Func<Column, double> LineMinSelector;
        public static Func<Baseline, double> WordMaxSelector;
        public static Func<Column, double> LineMaxSelector;
        public static Func<Column, double> LineWeight;
        public static Func<(List<Baseline>, List<Column>, double, double, List<double>), IEnumerable<Baseline>> ColumnWords;
        public static Func<(List<Baseline>, List<Column>, double, double, List<double>), IEnumerable<Column>> ColumnLines;
        public static Func<(List<Baseline>, List<Column>), bool> IsColumnValid;
        public static Func<Baseline, double> WordCenter;
        public static Func<Column, double> LineCenter;
        public static Func<TextLine, IEnumerable<SearchHit>> ClusterBlocks;
        public static Func<SearchHit, double> BlockWeight;
        public static Func<TextBlock, bool> BlockFilter;
        public static Predicate<PageContent> ContentFilter;
        public static Func<TextBlock, bool> PageHasColumns;
        public static Func<TextBlock, bool> CountedLeafTest;
        public static Func<PageContent, bool> FragmentIsText;
        public static Func<TextBlock, bool> NonEmptyCellTest;
        public static Func<PageContent, int> FragmentIndex;
        public static Func<TextBlock, string> CellPreviewSelector;
        public static Func<PageContent, string> FragmentText;
        public static Func<TextBlock, bool> BlockSelectionTest;
        public static Func<TextBlock, double> PageWidth;
        public static Func<TextBlock, double> PageHeight;
        public static Func<TextBlock, bool> NonEmptyRegionCellTest;
        public static Func<SearchHit, double> BlockLeft;
        public static Func<SearchHit, double> BlockTop;
        public static Func<SearchHit, Rect> BlockBounds;
        public static Func<List<SearchHit>, TextLine> CreateCluster;
        public static Func<TextLine, double> ClusterTop;
        public static Func<TextLine, Rect> ClusterBounds;
        public static Func<double, double> ValueIdentity;
        public static Func<TextBlock, IEnumerable<TextLine>> PageClusters;
        public static Func<TextLine, IEnumerable<SearchHit>> ClusterBlockList;
        public static Func<SearchHit, int> BlockColumnIndex;
        public static Func<SearchHit, int> BlockRowIndex;

        /// <summary>
        /// The cached delegates are bound to this one shared instance.
        /// </summary>
        public static readonly DelegateCache Instance = new();
    }
}
