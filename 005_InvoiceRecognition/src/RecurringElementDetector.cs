/*
 * Groups page elements that recur across a document's pages and returns the groups that appear on
 * enough pages. Cluster walks each page's annotation nodes and files each element under a key
 * built from its kind, a kind-specific label and a page-size key. Within that key, an element
 * joins the first group lying on the same row. Single-signature groups that share a key and text
 * and sit close together are then folded into one. Groups that meet the page-coverage threshold
 * become TableCandidate entries, and each element is mapped back to the candidate of its group, or
 * of the group it was merged into.
 */
using InvoiceRecognition.Services.Intelligence;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

// PdfParserLibrary
using PdfParserLibrary.DocumentModel;

/// <summary>
/// Erkennt wiederkehrende Seiten-Elemente (Logo, Absenderzeile, Fusszeile, …)
/// seitenübergreifend. Gleichartige Elemente an gleicher Position werden zu
/// Gruppen zusammengefasst; Gruppen, die auf genügend Seiten vorkommen, werden
/// zurückgegeben.
/// </summary>
internal sealed class ColumnClusterer(ClusteringOptions parameter = null)
{
    /// <summary>
    /// A null argument falls back to default ClusteringOptions, so options is never null.
    /// </summary>
    private readonly ClusteringOptions options = parameter ?? new ClusteringOptions();

    public LookupSnapshot Cluster(IReadOnlyList<PageTextData> pages)
    {
        // One key can hold several groups, one for each distinct position on the page.
        var groupsByKey = new Dictionary<string, List<ColumnGroup>>();
        var groups = new List<ColumnGroup>();
        // Records each element with its original group, so that elements of groups merged later
        // can be redirected to the surviving group.
        var assignments = new List<(ElementBase Item, ColumnGroup Group)>();
        var total = 0;
        // Collects the distinct page indices for each page-size key. This is the denominator for
        // the coverage threshold.
        var pagesByKey = new Dictionary<string, HashSet<int>>();

        for (var pageIndex = 0; pageIndex < pages.Count; pageIndex++)
        {
            foreach (var node in pages[pageIndex].Annotations)
            {
                var pageKey = GetPageKey(node);
                if (!pagesByKey.TryGetValue(pageKey, out var pageSet))
                {
                    pagesByKey[pageKey] = pageSet = new HashSet<int>();
                }
                // The page is counted for this size key even when the node yields no elements.
                pageSet.Add(pageIndex);

                foreach (var item in node.GetElements())
                {
                    total++;
                    var kind = GetKind(item);
                    var label = GetLabel(item, kind);
                    // Only elements of the same kind, label and page size can share a group. The
                    // parts are joined with a separator from StringTable.
                    var key = $"{kind}{StringTable.Decode(-430486652)}{label}{StringTable.Decode(-430486652)}{pageKey}";
                    if (!groupsByKey.TryGetValue(key, out var candidates))
                    {
                        groupsByKey[key] = candidates = new List<ColumnGroup>();
                    }

                    // A group's bounds are those of its first member and never change, so each
                    // later element is compared with that first occurrence.
                    var group = candidates.FirstOrDefault(g => IsSameRow(g.GetBounds(), item.Bounds2));
                    if (group == null)
                    {
                        group = new ColumnGroup(kind, label, pageKey, item.Bounds2, GetText(item));
                        candidates.Add(group);
                        groups.Add(group);
                    }
                    // The page set removes repeats from the same page, but the member count still
                    // rises for each element.
                    group.AddMember(pageIndex, NormalizeSignature(GetText(item)));
                    assignments.Add((item, group));
                }
            }
        }

        // Gruppen mit identischer Signatur, die vertikal aneinander liegen, zusammenführen.
        var merged = new Dictionary<ColumnGroup, ColumnGroup>();
        // Only groups whose members all normalized to the same non-empty text can be merged.
        var buckets = groups
            .Where(g => g.GetSignatures().Count == 1 && g.GetSignatures().First().Length > 0)
            .GroupBy(g => (g.GetKind(), g.GetLabel(), g.GetPositionKey(), g.GetSignatures().First()));
        foreach (var bucket in buckets)
        {
            var kept = new List<ColumnGroup>();
            // Sorting by Y lets each candidate merge into the first group already kept above or
            // beside it.
            foreach (var candidate in bucket.OrderBy(g => g.GetBounds().Y))
            {
                // A match needs centres within GetMinimumSize vertically and a horizontal overlap
                // of at least GetOverlapLimit times the narrower width, where that width is at
                // least 1.
                var target = kept.FirstOrDefault(other =>
                    Math.Abs(GetCenterY(other.GetBounds()) - GetCenterY(candidate.GetBounds())) <= options.GetMinimumSize()
                    && other.GetBounds().HorizontalOverlap(candidate.GetBounds())
                        >= options.GetOverlapLimit() * Math.Max(1d, Math.Min(other.GetBounds().Width, candidate.GetBounds().Width)));
                if (target == null)
                {
                    kept.Add(candidate);
                }
                else
                {
                    target.MergeFrom(candidate);
                    // Targets come only from kept, and kept groups are never merged themselves, so
                    // every entry maps straight to a surviving group.
                    merged[candidate] = target;
                }
            }
        }
        // Merged groups are dropped because their pages, signatures and counts now live in their
        // target.
        groups.RemoveAll(merged.ContainsKey);

        var itemsByGroup = new Dictionary<ColumnGroup, TableCandidate>();
        var items = new List<TableCandidate>();
        foreach (var group in groups)
        {
            var pageCount = pagesByKey[group.GetPositionKey()].Count;
            // With a minimum count of 2, a coverage ratio of 0.5 and 5 pages of this size, the
            // required count is ceil(2.5) = 3, and max(2, 3) = 3.
            var required = Math.Max(options.GetMinimumCount(), (int)Math.Ceiling(options.GetCoverageRatio() * pageCount));
            if (group.GetRowIndices().Count >= required)
            {
                // PageNumber is a running index. FirstRow holds the number of pages the group
                // covers, LastRow the number of pages of that size, and ColumnCount the total
                // member count. Layout is Constant when all members share one signature.
                var candidate = new TableCandidate
                {
                    PageNumber = items.Count,
                    Layout = group.GetSignatures().Count == 1 ? ClusterKind.Constant : ClusterKind.Variable,
                    Style = group.GetKind(),
                    Title = group.GetLabel(),
                    Caption = group.GetPositionKey(),
                    Bounds = group.GetBounds(),
                    FirstRow = group.GetRowIndices().Count,
                    LastRow = pageCount,
                    ColumnCount = group.GetMergeCount(),
                    Content = group.GetText()
                };
                items.Add(candidate);
                itemsByGroup[group] = candidate;
            }
        }

        var itemsByKey = new Dictionary<ElementBase, TableCandidate>();
        foreach (var (item, group) in assignments)
        {
            // Elements whose group was merged resolve to the target. Elements of groups below the
            // threshold get no entry.
            var owner = merged.GetValueOrDefault(group, group);
            if (itemsByGroup.TryGetValue(owner, out var candidate))
            {
                itemsByKey[item] = candidate;
            }
        }

        return new LookupSnapshot
        {
            Id = pages.Count,
            Items = items,
            ItemsByKey = itemsByKey,
            Total = total
        };
    }

    /// <summary>
    /// Vertical centre of the rectangle, used by both the row test and the merge test.
    /// </summary>
    private static double GetCenterY(Rect rect)
    {
        return rect.Y + rect.Height / 2d;
    }

    private static string GetPageKey(LayoutNode node)
    {
        // Rounds each dimension to the nearest 10, so 595.3 × 841.9 becomes 600 and 840.
        // Math.Round rounds halves to even, so a width of 585 gives 580.
        return $"{Math.Round(node.Width / 10d) * 10d}{StringTable.Decode(-430500192)}{Math.Round(node.Height / 10d) * 10d}";
    }

    /// <summary>
    /// Same row means centres within GetGapTolerance and a horizontal overlap of at least
    /// GetOverlapLimit times the narrower width, where that width is at least 1.
    /// </summary>
    private bool IsSameRow(Rect first, Rect second)
    {
        if (Math.Abs(GetCenterY(first) - GetCenterY(second)) > options.GetGapTolerance())
        {
            return false;
        }
        var minWidth = Math.Max(1d, Math.Min(first.Width, second.Width));
        return first.HorizontalOverlap(second) >= options.GetOverlapLimit() * minWidth;
    }

    private static BlockKind GetKind(ElementBase item)
    {
        // The first matching type wins. Any other element counts as Text.
        return item switch
        {
            TextBlockGroup => BlockKind.Table,
            CaptureState => BlockKind.Image,
            FormField => BlockKind.FormField,
            TextBlock2 => BlockKind.List,
            _ => BlockKind.Text
        };
    }

    private static string GetLabel(ElementBase item, BlockKind kind)
    {
        // Tables are told apart by pair count, images by their flag, form fields by kind and name,
        // and paragraphs by rounded font size. Lists and other elements all share an empty label.
        return item switch
        {
            TextBlockGroup group => $"{StringTable.Decode(-430481431)}{group.Pairs.Count}",
            CaptureState capture => capture.IsFlagged() ? StringTable.Decode(-430481415) : StringTable.Decode(-430481423),
            FormField field => $"{field.Kind}{StringTable.Decode(-430486652)}{field.Name}",
            TextBlock2 => string.Empty,
            Paragraph paragraph => $"{StringTable.Decode(-430481919)}{Math.Round(paragraph.FontSize)}",
            _ => string.Empty
        };
    }

    private static string GetText(ElementBase item)
    {
        // Table cells are joined with one separator and rows with another, so that tables with the
        // same content produce the same text.
        return item switch
        {
            TextBlockGroup group => string.Join(
                StringTable.Decode(-430502782),
                group.Lines.Select(line => string.Join(StringTable.Decode(-430486652), line.Items.Select(block => block.JoinText())))),
            CaptureState => string.Empty,
            FormField field => field.DisplayLabel + StringTable.Decode(-430486652) + field.GetValue(),
            TextBlock2 list => list.Render(),
            Paragraph paragraph => paragraph.JoinText(),
            _ => string.Empty
        };
    }

    internal static string NormalizeSignature(string text)
    {
        // Whitespace is dropped, digits become '#' and letters are upper-cased, so "Total 12,50"
        // and "total 99,00" both yield "TOTAL##,##". Recurring elements with changing numbers
        // therefore still share one signature.
        var builder = new StringBuilder(text.Length);
        foreach (var ch in text)
        {
            if (!char.IsWhiteSpace(ch))
            {
                builder.Append(char.IsDigit(ch) ? '#' : char.ToUpperInvariant(ch));
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Holds one cluster: its fixed identity and first-seen bounds, the set of pages it appears on,
    /// the distinct normalized texts, and a count of all members added or merged in.
    /// </summary>
    private sealed class ColumnGroup
    {
        private readonly BlockKind kind;
        private readonly string label;
        private readonly string positionKey;
        private readonly Rect bounds;
        private readonly string text;
        private readonly HashSet<int> rowIndices;
        private readonly HashSet<string> signatures;
        private int mergeCount;

        public ColumnGroup(BlockKind kind, string label, string positionKey, Rect bounds, string text)
        {
            this.kind = kind;
            this.label = label;
            this.positionKey = positionKey;
            this.bounds = bounds;
            this.text = text;
            rowIndices = new HashSet<int>();
            signatures = new HashSet<string>();
        }

        public BlockKind GetKind() => kind;

        public string GetLabel() => label;

        public string GetPositionKey() => positionKey;

        public Rect GetBounds() => bounds;

        public string GetText() => text;

        public HashSet<int> GetRowIndices() => rowIndices;

        public HashSet<string> GetSignatures() => signatures;

        public int GetMergeCount() => mergeCount;

        private void SetMergeCount(int value)
        {
            mergeCount = value;
        }

        /// <summary>
        /// Called once per element, so mergeCount can exceed the page count when an element repeats
        /// on a page.
        /// </summary>
        public void AddMember(int pageIndex, string signature)
        {
            GetRowIndices().Add(pageIndex);
            GetSignatures().Add(signature);
            SetMergeCount(GetMergeCount() + 1);
        }

        /// <summary>
        /// Unions pages and signatures and adds member counts. The other group's bounds and text
        /// are not used.
        /// </summary>
        public void MergeFrom(ColumnGroup other)
        {
            GetRowIndices().UnionWith(other.GetRowIndices());
            GetSignatures().UnionWith(other.GetSignatures());
            SetMergeCount(GetMergeCount() + other.GetMergeCount());
        }
    }
}
