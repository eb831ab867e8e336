/*
 * Finds text elements that the lookup maps to the same candidate as elements already marked
 * required or not-required on other pages, and rewrites them in place as marked elements.
 * BuildPlacements makes two passes over all pages: the first tallies, per candidate, how often and
 * on which pages it appears marked or unmarked, and which pages hold any marked element at all.
 * The second pass uses those tallies to decide which unmarked paragraphs to convert, and returns
 * one PageValidationState per conversion. LinkGroup holds the per-candidate tallies and
 * PageValidationState is an equatable record of one conversion.
 */
using InvoiceRecognition.Services.Intelligence;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class PdfPageCandidateFilterService
{
    private readonly ClusteringOptions _options;

    public PdfPageCandidateFilterService(ClusteringOptions? options = null)
    {
        // A missing options object falls back to a default ClusteringOptions, so later
        // GetMinimumCount calls never see null.
        _options = options ?? new ClusteringOptions();
    }

    public IReadOnlyList<PageValidationState> BuildPlacements(IReadOnlyList<PageTextData> pages, LookupSnapshot lookup)
    {
        // Indexed by page; true if that page holds any marked element flagged required (forward)
        // or not required (backward), whether or not the lookup knows it.
        bool[] forwardFlags = new bool[pages.Count];
        bool[] backwardFlags = new bool[pages.Count];
        // One tally per candidate, created lazily the first time any of its elements is seen.
        Dictionary<TableCandidate, LinkGroup> groups = new Dictionary<TableCandidate, LinkGroup>();
        for (int pageIndex = 0; pageIndex < pages.Count; pageIndex++)
        {
            foreach (LayoutNode node in pages[pageIndex].Annotations)
            {
                foreach (ElementBase element in node.GetElements())
                {
                    if (element is RequiredFlagHolder holder)
                    {
                        if (holder.IsRequired)
                        {
                            forwardFlags[pageIndex] = true;
                        }
                        else
                        {
                            backwardFlags[pageIndex] = true;
                        }
                    }
                    // Elements the lookup does not know are skipped for grouping, but their flags
                    // were already recorded above.
                    if (!lookup.ItemsByKey.TryGetValue(element, out TableCandidate candidate))
                    {
                        continue;
                    }
                    if (!groups.TryGetValue(candidate, out LinkGroup group))
                    {
                        groups[candidate] = group = new LinkGroup();
                    }
                    // Marked occurrences count as sources (Level, plus Span or Weight by flag);
                    // unmarked ones count as sinks (Rank).
                    if (element is RequiredFlagHolder flagged)
                    {
                        group.GetSources().Add(pageIndex);
                        group.SetLevel(group.GetLevel() + 1);
                        if (flagged.IsRequired)
                        {
                            group.SetSpan(group.GetSpan() + 1);
                        }
                        else
                        {
                            group.SetWeight(group.GetWeight() + 1);
                        }
                    }
                    else
                    {
                        group.GetSinks().Add(pageIndex);
                        group.SetRank(group.GetRank() + 1);
                    }
                }
            }
        }
        // Second pass; the flag arrays and tallies are complete by now and are not updated by the
        // replacements below.
        List<PageValidationState> list = new List<PageValidationState>();
        for (int page = 0; page < pages.Count; page++)
        {
            foreach (LayoutNode node in pages[page].Annotations)
            {
                for (int index = 0; index < node.GetElements().Count; index++)
                {
                    ElementBase element = node.GetElements()[index];
                    if (!(element is ElementGroup || element is EmptyNode))
                    {
                        continue;
                    }
                    // Only ElementGroup or EmptyNode entries are considered here, and they are
                    // read through the Paragraph type.
                    Paragraph paragraph = (Paragraph)node.GetElements()[index];
                    if (!lookup.ItemsByKey.TryGetValue(paragraph, out TableCandidate candidate))
                    {
                        continue;
                    }
                    // Indexing directly is sound because the first pass visited this same element
                    // and created its group.
                    LinkGroup group = groups[candidate];
                    // Converts only when marked occurrences outnumber unmarked ones; for example,
                    // 3 marked and 1 unmarked gives 3 > 1 and proceeds, while 2 and 2 is skipped.
                    if (group.GetLevel() <= group.GetRank())
                    {
                        continue;
                    }
                    // The new mark takes the majority flag: with Span 3 (required) and Weight 0,
                    // flipped is true.
                    bool flipped = group.GetSpan() > group.GetWeight();
                    IEnumerable<int> source = group.GetSources().Except(group.GetSinks());
                    // Counts pages that hold a marked occurrence but no unmarked one, excluding
                    // the current page; with sources {0,1,2} and sinks {3}, page 3 sees 3
                    // supporting pages, which must reach the configured minimum.
                    if (source.Count(other => other != page) < _options.GetMinimumCount())
                    {
                        continue;
                    }
                    // For FirstStrong layouts, conversion is refused if this page, or any other
                    // page that holds an unmarked occurrence, already carries a marked element
                    // with the chosen flag.
                    if (candidate.Layout == ClusterKind.FirstStrong)
                    {
                        if ((flipped ? forwardFlags[page] : backwardFlags[page]) || group.GetSinks().Count(other => other != page && (flipped ? forwardFlags[other] : backwardFlags[other])) > 0)
                        {
                            continue;
                        }
                    }
                    List<ElementBase> elements = node.GetElements();
                    // The replacement copies position, members, row and visual properties from the
                    // paragraph, so only its type and flag change.
                    RequiredFlagHolder replacement = new RequiredFlagHolder
                    {
                        Bounds2 = paragraph.Bounds2,
                        Members = paragraph.Members,
                        RowIndex = paragraph.RowIndex,
                        RowBaseline = paragraph.RowBaseline,
                        IsRequired = flipped
                    };
                    replacement.SetOpacity(paragraph.GetOpacity());
                    replacement.SetStyle(paragraph.GetStyle());
                    replacement.SetLayer(paragraph.GetLayer());
                    // Overwrites the entry at the same index in the node's element list, so the
                    // loop's indexing stays aligned.
                    elements[index] = replacement;
                    // Records page, the node's line number, the chosen flag and the paragraph's
                    // original text.
                    list.Add(new PageValidationState(page, node.LineNumber, flipped, paragraph.GetText()));
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Value-style result with mutable fields, equality over all four fields plus the exact type,
    /// Clone and Deconstruct support, and text output built from StringTable entries.
    /// </summary>
    public sealed class PageValidationState : IEquatable<PageValidationState>
    {
        private int _index;

        private int _offset;

        private bool _reversed;

        private string _label;

        public PageValidationState(int index, int offset, bool reversed, string label)
        {
            _index = index;
            _offset = offset;
            _reversed = reversed;
            _label = label;
        }

        /// <summary>
        /// Field-by-field copy used only by Clone; the label string is shared, not duplicated.
        /// </summary>
        private PageValidationState(PageValidationState original)
        {
            _index = original._index;
            _offset = original._offset;
            _reversed = original._reversed;
            _label = original._label;
        }

        private Type GetContractType()
        {
            return typeof(PageValidationState);
        }

        public int GetIndex()
        {
            return _index;
        }

        public void SetIndex(int value)
        {
            _index = value;
        }

        public int GetOffset()
        {
            return _offset;
        }

        public void SetOffset(int value)
        {
            _offset = value;
        }

        public bool IsReversed()
        {
            return _reversed;
        }

        public void SetReversed(bool value)
        {
            _reversed = value;
        }

        public string GetLabel()
        {
            return _label;
        }

        public void SetLabel(string value)
        {
            _label = value;
        }

        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.Decode(-430481911));
            builder.Append(StringTable.Decode(-430503722));
            // PrintMembers always returns true, so a space is always written before the closing
            // brace.
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(System.Text.StringBuilder builder)
        {
            // Throws InsufficientExecutionStackException instead of overflowing the stack if it is
            // reached too deeply nested.
            System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append(StringTable.Decode(-430481893));
            builder.Append(GetIndex().ToString());
            builder.Append(StringTable.Decode(-430518870));
            builder.Append(GetOffset().ToString());
            builder.Append(StringTable.Decode(-430481872));
            builder.Append(IsReversed().ToString());
            builder.Append(StringTable.Decode(-430481852));
            builder.Append(GetLabel());
            return true;
        }

        public static bool operator !=(PageValidationState left, PageValidationState right)
        {
            return !(left == right);
        }

        public static bool operator ==(PageValidationState left, PageValidationState right)
        {
            // Reference equality first, which handles both sides being null; otherwise it defers
            // to Equals, which rejects null.
            return (object)left == (object)right || ((object)left != null && left.Equals(right));
        }

        public override int GetHashCode()
        {
            // Combines the type and each field with the multiplier -1521134295, so two states that
            // are equal under Equals get the same hash.
            return (((EqualityComparer<Type>.Default.GetHashCode(GetContractType()) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(_index)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(_offset)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(_reversed)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_label);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PageValidationState);
        }

        public bool Equals(PageValidationState other)
        {
            // Comparing GetContractType on both sides keeps equality symmetric; the label is
            // compared as an ordinal string, and two null labels count as equal.
            return (object)this == (object)other || ((object)other != null && GetContractType() == other.GetContractType() && EqualityComparer<int>.Default.Equals(_index, other._index) && EqualityComparer<int>.Default.Equals(_offset, other._offset) && EqualityComparer<bool>.Default.Equals(_reversed, other._reversed) && EqualityComparer<string>.Default.Equals(_label, other._label));
        }

        public PageValidationState Clone()
        {
            return new PageValidationState(this);
        }

        public void Deconstruct(out int index, out int offset, out bool reversed, out string label)
        {
            index = GetIndex();
            offset = GetOffset();
            reversed = IsReversed();
            label = GetLabel();
        }
    }

    /// <summary>
    /// Per-candidate tally: Level counts marked occurrences, split into Span (required) and Weight
    /// (not required); Rank counts unmarked occurrences.
    /// </summary>
    private sealed class LinkGroup
    {
        private int _level;

        private int _rank;

        private int _span;

        private int _weight;

        /// <summary>
        /// Pages with a marked occurrence; a set, so repeats on one page count once here but still
        /// add to Level.
        /// </summary>
        private readonly HashSet<int> _sources = new HashSet<int>();

        /// <summary>
        /// Pages with an unmarked occurrence; subtracted from the sources when counting supporting
        /// pages.
        /// </summary>
        private readonly HashSet<int> _sinks = new HashSet<int>();

        public HashSet<int> GetSources()
        {
            return _sources;
        }

        public HashSet<int> GetSinks()
        {
            return _sinks;
        }

        public int GetLevel()
        {
            return _level;
        }

        public void SetLevel(int value)
        {
            _level = value;
        }

        public int GetRank()
        {
            return _rank;
        }

        public void SetRank(int value)
        {
            _rank = value;
        }

        public int GetSpan()
        {
            return _span;
        }

        public void SetSpan(int value)
        {
            _span = value;
        }

        public int GetWeight()
        {
            return _weight;
        }

        public void SetWeight(int value)
        {
            _weight = value;
        }
    }
}
