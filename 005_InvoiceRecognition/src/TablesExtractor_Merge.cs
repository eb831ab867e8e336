/*
 * Rewrites heading levels from outline candidates and finds text lines repeated in the same top or
 * bottom band across strips. RemovePseudoDuplicatedLines matches each candidate label to a Heading
 * in its annotation block and swaps in a copy carrying the derived level. ResolveSharedSides
 * counts, per band side and normalized text, which strips hold a line. A line is kept when enough
 * strips share it or a run of near strips does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnAssigner
{
    private void RemovePseudoDuplicatedLines(PageTextData container)
    {
        // Candidates with a null EndIndex fail the range test, so the later EndIndex.Value is
        // safe. Duplicates by normalized label, page and index count once.
        var Candidates = container.Candidates
            .Where(C => !string.IsNullOrWhiteSpace(C.Label) && C.EndIndex < container.Annotations.Count)
            .DistinctBy(C => (NormalizePseudoDuplicateText(C.Label), C.PageIndex, C.EndIndex))
            .ToList();
        if (Candidates.Count == 0)
        {
            return;
        }

        var RepresentativeRows = Candidates
            .GroupBy(C => C.PageIndex)
            .OrderBy(G => G.Key)
            .Select(G => (PageIndex: G.Key, DistinctCount: G.Select(C => C.EndIndex).Distinct().Count()))
            .ToList();
        // Picks the first PageIndex, in ascending order, with at least 3 distinct end indexes. If
        // none has that many, it picks the PageIndex with the most.
        var minimumLength = RepresentativeRows
            .FirstOrDefault(R => R.DistinctCount >= 3, RepresentativeRows.MaxBy(R => R.DistinctCount)).PageIndex;
        var Representatives = new Dictionary<Heading, int>();
        foreach (var Candidate in Candidates.Where(C => C.PageIndex >= minimumLength))
        {
            var Component = container.Annotations[Candidate.EndIndex.Value].GetElements().OfType<Heading>()
                .FirstOrDefault(C => NormalizePseudoDuplicateText(C.JoinedText()) == NormalizePseudoDuplicateText(Candidate.Label));
            if (Component == null)
            {
                continue;
            }

            // Example: if the base PageIndex is 3, PageIndex 3 gives level 2, PageIndex 5 gives 4,
            // and PageIndex 9 gives 8, which is clamped to 6.
            var Level = Math.Clamp(Candidate.PageIndex - minimumLength + 2, 1, 6);
            // When several candidates match one heading, the smallest level wins.
            Representatives[Component] = Representatives.TryGetValue(Component, out var Existing) ? Math.Min(Existing, Level) : Level;
        }

        // Below this count of matched headings, no level is changed.
        if (Representatives.Count < options.GetCount14())
        {
            return;
        }

        foreach (var Block in container.Annotations)
        {
            for (var i = 0; i < Block.GetElements().Count; i++)
            {
                if (Block.GetElements()[i] is Heading Component &&
                    Representatives.TryGetValue(Component, out var HierarchyLevel) &&
                    HierarchyLevel != Component.Level)
                {
                    var Elements = Block.GetElements();
                    // The copy shares the same Runs and Spans references as the original and
                    // differs only in Level. It replaces the original in the element list at the
                    // same position.
                    var Copy = new Heading { Bounds2 = Component.Bounds2 };
                    Copy.SetOpacity(Component.GetOpacity());
                    Copy.SetStyle(Component.GetStyle());
                    Copy.SetLayer(Component.GetLayer());
                    Copy.Runs = Component.Runs;
                    Copy.Spans = Component.Spans;
                    Copy.FontSize = Component.FontSize;
                    Copy.Level = HierarchyLevel;
                    Copy.SetVisible(Component.GetVisible());
                    Elements[i] = Copy;
                }
            }
        }
    }

    private static string NormalizePseudoDuplicateText(string Value) =>
        Regex.Replace(Value, @"\s+", " ").Trim().ToLowerInvariant();

    private (HashSet<TextLine>[] LeftColumns, HashSet<TextLine>[] RightColumns) ResolveSharedSides(
        List<ColumnDetector2.PageLayout> Strips)
    {
        var Assignments = Strips.Select(S => new HashSet<TextLine>()).ToArray();
        var Positions = Strips.Select(S => new HashSet<TextLine>()).ToArray();
        // Example: with GetCount15 returning 2, a ratio of 0.5 and 7 strips, ceil(3.5) = 4, so the
        // threshold is 4.
        var PositionSupport = Math.Max(options.GetCount15(), (int)Math.Ceiling(Strips.Count * options.GetRatio48()));
        if (Strips.Count < PositionSupport)
        {
            return (Assignments, Positions);
        }

        // Maps a band side and normalized text to the set of strip indexes where such a line
        // occurs.
        var Candidates = new Dictionary<(bool IsLeft, string Key), HashSet<int>>();
        for (var StripIndex = 0; StripIndex < Strips.Count; StripIndex++)
        {
            foreach (var Component in Strips[StripIndex].GetLines())
            {
                var IsLeft = GetPreferredPosition(Component.Bounds, Strips[StripIndex].GetSettings());
                if (IsLeft != null)
                {
                    var Key = (IsLeft.Value, NormalizeLabel(Component.JoinedText()));
                    if (!Candidates.TryGetValue(Key, out var Indexes))
                    {
                        Candidates[Key] = Indexes = new();
                    }
                    Indexes.Add(StripIndex);
                }
            }
        }

        for (var StripIndex = 0; StripIndex < Strips.Count; StripIndex++)
        {
            foreach (var Component in Strips[StripIndex].GetLines())
            {
                var IsLeft = GetPreferredPosition(Component.Bounds, Strips[StripIndex].GetSettings());
                if (IsLeft == null)
                {
                    continue;
                }

                var Key = (IsLeft.Value, NormalizeLabel(Component.JoinedText()));
                // The key is always present, because the first pass computed the same key for this
                // line.
                var SupportedIndexes = Candidates[Key];
                if (SupportedIndexes.Count >= PositionSupport || HasConsecutiveStripSupport(SupportedIndexes, StripIndex, options.GetCount16()))
                {
                    (IsLeft.Value ? Assignments : Positions)[StripIndex].Add(Component);
                }
            }
        }

        return (Assignments, Positions);
    }

    private static bool HasConsecutiveStripSupport(HashSet<int> SupportedIndexes, int StripIndex, int MinConsecutiveStrips)
    {
        // Step 1 follows adjacent strips and step 2 follows every second strip. The strip itself
        // counts as one link in the chain. Example: indexes {2,4,6} at strip 4 give 1 for step 1
        // and 3 for step 2.
        foreach (var Step in new[] { 1, 2 })
        {
            var ChainLength = 1;
            var Index = StripIndex - Step;
            while (SupportedIndexes.Contains(Index))
            {
                ChainLength++;
                Index -= Step;
            }

            Index = StripIndex + Step;
            while (SupportedIndexes.Contains(Index))
            {
                ChainLength++;
                Index += Step;
            }

            if (ChainLength >= MinConsecutiveStrips)
            {
                return true;
            }
        }

        return false;
    }

    private bool? GetPreferredPosition(Rect ComponentRect, LayoutNode Area)
    {
        // Returns true when the line ends within the first Ratio47 share of the area height, false
        // when it starts within the last share, and null between them.
        if (ComponentRect.Bottom <= Area.Height * options.GetRatio47())
        {
            return true;
        }

        if (ComponentRect.Y >= Area.Height * (1d - options.GetRatio47()))
        {
            return false;
        }

        return null;
    }

    private static string NormalizeLabel(string Value) =>
        Regex.Replace(Regex.Replace(Value, StringTable.Decode(-430486732), StringTable.Decode(-430486722)), @"\s+", string.Empty);
}
