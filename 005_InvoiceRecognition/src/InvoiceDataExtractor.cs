/*
 * Groups text blocks into rows by vertical gap and horizontal overlap, then wraps each row as an
 * ElementGroup tagged with its most frequent rounded Score and its most common fragment bottom. A
 * second pass takes rows holding a lone amount item and folds each into another row whose first
 * block starts just to its right on about the same baseline. Both passes read their tolerances
 * from the shared options object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnDetector2 {
    private List<Paragraph> BuildColumns(List<TextLine> blocks, IReadOnlyList<Rect> bounds) {
        // Sorting top-to-bottom, then left-to-right, makes each line's last block the lowest one
        // added so far, and the gap test below measures against that block.
        var words = blocks
            .OrderBy(x => x.Bounds.Y)
            .ThenBy(x => x.Bounds.X)
            .ToList();

        var lines = new List<List<TextLine>>();

        foreach(TextLine word in words) {
            // The largest item Score stands in for the block's height. The floors of 1 below keep
            // the threshold and the overlap divisor from reaching zero.
            double wordHeight = word.Items.Max(x => x.Score);
            Rect box = word.Bounds;

            // A block joins only the first existing line that accepts it, or starts a new line, so
            // it never lands in two lines.
            List<TextLine> targetLine = lines.FirstOrDefault(line => {
                TextLine lastWord = line[^1];
                double lineHeightThreshold = Math.Max(
                    Math.Min(wordHeight, lastWord.Items.Max(x => x.Score)),
                    1d
                );

                // A slight overlap of up to 1 unit is tolerated. For example, a threshold of 10
                // with a multiplier of 0.5 accepts gaps from -1 to 5.
                double vertical = box.Y - lastWord.Bounds.Bottom;
                double horitonal = box.HorizontalOverlap(lastWord.Bounds);
                double width = Math.Max(Math.Min(box.Width, lastWord.Bounds.Width), 1d);

                double testMultiplier = options.GetRatio42();

                if(bounds != null && bounds.Count > 0 && HasNearbyBlock(
                    box,
                    lastWord.Bounds,
                    lineHeightThreshold,
                    bounds
                )) {
                    testMultiplier = options.GetRatio44();
                }

                // Overlap is divided by the narrower width, so a narrow block lying fully under a
                // wide one scores 1.
                return
                    vertical >= -1d &&
                    vertical <= lineHeightThreshold * testMultiplier &&
                    (horitonal / width) >= options.GetMinimumOverlapRatio();
            });

            if(targetLine == null) {
                lines.Add(targetLine = []);
            }

            targetLine.Add(word);
        }

        var bands = new List<Paragraph>();

        foreach(var line in lines) {
            var allFragments = line.SelectMany(x => x.Items).ToList();
            // Ties between equally frequent Score values go to the group seen first, because
            // OrderByDescending is stable.
            var rowIndex = allFragments.GroupBy(w => (int)Math.Round(w.Score))
                .OrderByDescending(g => g.Count())
                .First()
                .Key;

            // Bottoms are grouped by exact value, not rounded, unlike the row index above.
            var rowBaseline = allFragments.GroupBy(w => w.Area.Bottom)
                .OrderByDescending(g => g.Count())
                .First()
                .Key;

            var band = new ElementGroup() {
                Bounds2 = UnionAll(line.Select(x => x.Bounds)),
                Members = line,
                RowIndex = rowIndex,
                RowBaseline = rowBaseline
            };
            band.SetConfidence(0.9);
            bands.Add(band);
        }

        return bands;
    }

    private void MergeSingleBlockColumns(List<Paragraph> rows) {
        // Walking backwards lets RemoveAt drop the current row without shifting the rows still to
        // be visited.
        for(int rowIndex = rows.Count - 1; rowIndex >= 0; rowIndex--) {
            Paragraph row = rows[rowIndex];

            if(row.Members.Count != 1 || row.Members[0].Items.Count != 1) {
                continue;
            }

            SearchHit amountWord = row.Members[0].Items[0];
            if(!MarkerPatterns.IsAmount(amountWord.Label)) {
                continue;
            }

            int targetRowIndex = -1;

            // The first qualifying row in list order wins, because the loop stops once
            // targetRowIndex is set.
            for(int sourceRowIndex = 0; sourceRowIndex < rows.Count && targetRowIndex < 0; sourceRowIndex++) {
                if(sourceRowIndex == rowIndex) {
                    continue;
                }

                Paragraph sourceRow = rows[sourceRowIndex];
                if(sourceRow.Members.Count == 0) {
                    continue;
                }

                TextLine sourceWord = sourceRow.Members[0];
                double maxLineHeight = Math.Max(
                    Math.Max(amountWord.Score, sourceWord.Items.Max(w => w.Score)),
                    1d);

                // A non-negative distance means the source block starts at or to the right of the
                // amount's right edge.
                double horizontalDistance = sourceWord.Bounds.X - amountWord.Area.Right;

                bool isOnSameBaseline =
                    Math.Abs(sourceWord.Bounds.Bottom - amountWord.Area.Bottom) <=
                    maxLineHeight * options.GetBaselineToleranceRatio();

                bool isCloseToLeftSide =
                    horizontalDistance >= 0d &&
                    horizontalDistance <= maxLineHeight * options.GetRatio49();

                if(isOnSameBaseline && isCloseToLeftSide) {
                    targetRowIndex = sourceRowIndex;
                }
            }

            if(targetRowIndex >= 0) {
                Paragraph sourceRow = rows[targetRowIndex];
                TextLine sourceWord = sourceRow.Members[0];

                // The amount item is placed ahead of the source items in the merged list.
                List<SearchHit> mergedWords = new() { amountWord };
                mergedWords.AddRange(sourceWord.Items);

                sourceRow.Members[0] = new TextLine {
                    Items = mergedWords,
                    Bounds = Rect.Union(amountWord.Area, sourceWord.Bounds)
                };

                // The row is rebuilt as a new ElementGroup with widened bounds, keeping the
                // source's row index, baseline, confidence and layer.
                var mergedRow = new ElementGroup {
                    Bounds2 = Rect.Union(sourceRow.Bounds, amountWord.Area),
                    Members = sourceRow.Members,
                    RowIndex = sourceRow.RowIndex,
                    RowBaseline = sourceRow.RowBaseline
                };
                mergedRow.SetConfidence(sourceRow.GetConfidence());
                mergedRow.SetLayer(sourceRow.GetLayer());

                rows[targetRowIndex] = mergedRow;
                // The replacement happens before the removal, so targetRowIndex still points at
                // the right row when it is written.
                rows.RemoveAt(rowIndex);
            }
        }
    }
}
