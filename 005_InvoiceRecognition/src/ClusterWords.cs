/*
 * Splits a sequence of glyphs into groups and returns them as one text line, or null when no group
 * is produced. A glyph gap counts as too big when the larger of its horizontal and vertical
 * offsets exceeds a threshold. That threshold is the median gap between consecutive non-whitespace
 * glyphs, scaled by a configured factor. Whitespace and oversized gaps both hand the pending
 * glyphs to FlushPending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnDetector2
{
    private TextLine? SegmentWords(List<Glyph> words)
    {
        int i;
        Rect bounds;
        GroupedLines currentTextConnections = new GroupedLines
        {
            Layout = this,
            ColumnBlocks = new List<SearchHit>(),
            LineRuns = new List<Glyph>()
        };
        // Whitespace glyphs are left out so that spaces do not distort the gap statistics.
        List<Glyph> singleCharWords = words.Where(word => !char.IsWhiteSpace(word.GetCharacter())).ToList();
        double[] distances = new double[Math.Max(0, singleCharWords.Count - 1)];

        // Find Distances between letters
        for (i = 0; i < distances.Length; i++)
        {
            distances[i] = Math.Max(Math.Abs(singleCharWords[i + 1].GetBounds().Y - singleCharWords[i].GetBounds().Y), Math.Abs(singleCharWords[i + 1].GetBounds().X - singleCharWords[i].GetBounds().X));
        }
        // The upper median is used, floored at 0.5. For example, gaps [10, 1, 2] sort to [1, 2,
        // 10], index 1 gives 2, and the threshold is 2 times the factor. With fewer than two
        // glyphs, no gap ever splits.
        double uniqueCharsMaxDistance = distances.Length != 0
            ? Math.Max(distances.OrderBy(d => d).ElementAt(distances.Length / 2), 0.5) * this.options.GetCharWordDistance()
            : double.MaxValue;
        HashSet<Glyph> singleCharWordsHashSet = new HashSet<Glyph>(singleCharWords);
        Glyph? lastWord = null;
        foreach (Glyph currentWord in words)
        {

            if (char.IsWhiteSpace(currentWord.GetCharacter()))
            {
                // A whitespace glyph always closes the current group.
                this.FlushPending(ref currentTextConnections);
                continue;
            }
            // The gap is skipped when the group is empty, so the first glyph after a flush starts
            // a new group.
            if (lastWord != null && currentTextConnections.LineRuns.Count > 0)
            {
                bounds = currentWord.GetBounds();
                double yDistance = bounds.Y;
                bounds = lastWord.GetBounds();
                double yVal2 = Math.Abs(yDistance - bounds.Y);
                bounds = currentWord.GetBounds();
                double xDistance = bounds.X;
                bounds = lastWord.GetBounds();

                if (Math.Max(yVal2, Math.Abs(xDistance - bounds.X)) > uniqueCharsMaxDistance)
                {
                    // Distance between 2 Words Chars too big
                    this.FlushPending(ref currentTextConnections);
                }
            }
            currentTextConnections.LineRuns.Add(currentWord);

            if (singleCharWordsHashSet.Contains(currentWord))
            {
                lastWord = currentWord;
            }
        }
        this.FlushPending(ref currentTextConnections);

        // Empty or all-whitespace input ends up here, so the method returns null.
        if (currentTextConnections.ColumnBlocks.Count == 0)
        {
            return null;
        }

        return new TextLine
        {
            Items = currentTextConnections.ColumnBlocks,
            Bounds = UnionAll(currentTextConnections.ColumnBlocks.Select(hit => hit.Area))
        };
    }
}
