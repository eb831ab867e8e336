/*
 * Finds checkbox form fields on a page by turning small, nearly square, straight-edged path shapes
 * into candidate boxes, dropping rows of boxes that look like table cells, and pairing each
 * remaining box with the nearest unused text line as its caption. A ✓ or ✗ line centred inside a
 * box, or an "X " prefix on a label that starts left of the box's right edge, marks the field as
 * checked. Labels and inline marks go into one shared set so no line is claimed twice. usedLines
 * receives that set only when at least GetCount05 fields are found; otherwise the result and
 * usedLines are both empty.
 */
using PdfParserLibrary.DocumentModel;

static internal class CheckboxExtractor
{
    public static List<FormField> ExtractCheckboxes(

        IReadOnlyList<Chunk> chunks, List<TextLine> lines,
        IReadOnlyList<ElementBase> elements, TuningSettings settings,
        out HashSet<TextLine> usedLines)
    {
        // Starts empty so the caller sees no consumed lines when the threshold check below
        // discards the result.
        usedLines = [];

        List<PdfParserLibrary.DocumentModel.Rect> boxRects = [];
        foreach (var shape in chunks)
        {
            var rr = shape.GetBounds();

            // Only consider small path rectangles
            if (shape.IsCurved()) continue;
            // Shapes with more than five segments are dropped, leaving only simple outlines as
            // candidates.
            if (shape.GetSegmentCount() > 5) continue;

            // Skip filled shapes that are not stroked
            if (shape.IsFilled() && !shape.IsStroked()) continue;

            // Size check: typical checkbox
            if (rr.GetWidth() < settings.GetRatio17() || rr.GetWidth() > settings.GetRatio18()) continue;
            if (rr.GetHeight() < settings.GetRatio17() || rr.GetHeight() > settings.GetRatio18()) continue;
            // Near-square rule: a 10×13 box passes (difference 3), while a 10×15 box is dropped
            // (difference 5).
            if (System.Math.Abs(rr.GetWidth() - rr.GetHeight()) > 4) continue;

            // Must not overlap with text words
            var center = new { CenterX = rr.GetX() + rr.GetWidth() / 2, CenterY = rr.GetY() + rr.GetHeight() / 2 };
            // A shape is rejected when its centre falls within any element's bounds grown by 2pt
            // on every side.
            bool insideWord = elements.Any(element =>
                center.CenterX >= element.Bounds2.X - 2 && center.CenterX <= element.Bounds2.Right + 2 &&
                center.CenterY >= element.Bounds2.Y - 2 && center.CenterY <= element.Bounds2.Bottom + 2);
            if (insideWord) continue;

            // Copies the bounds into a document-model rect so the grid filter and the later Union
            // call can work on it.
            boxRects.Add(new PdfParserLibrary.DocumentModel.Rect(rr.GetX(), rr.GetY(), rr.GetWidth(), rr.GetHeight()));
        }

        // Filter out table borders: small grid cells forming row/column structures
        boxRects = RemoveGridCells(boxRects);

        List<FormField> fields = [];

        {

        // Match each box to nearby text to determine checked state and label
            var usedLabels = new HashSet<TextLine>();
            // Boxes are visited top to bottom, then left to right, and earlier boxes claim labels
            // first. If two boxes compete for one line, the upper or leftmost box gets it.
            foreach (var box in boxRects.OrderBy(r => r.Y).ThenBy(r => r.X))
            {
                bool boxChecked = false;
                TextLine? inlineText = null;
                bool hasOtherWordOnSameRow = false;

                // Check if any word inside the box has checked/unchecked text
                foreach (var w in lines)
                {
                    // Lines already claimed by an earlier box are ignored here, so they neither
                    // tick this box nor disqualify it.
                    if (usedLabels.Contains(w)) continue;
                    var wc = new { CenterX = w.Bounds.X + w.Bounds.Width / 2, CenterY = w.Bounds.Y + w.Bounds.Height / 2 };
                    // A line counts as inside the box only when its centre lies within the box,
                    // edges included.
                    if (wc.CenterX < box.X || wc.CenterX > box.Right || wc.CenterY < box.Y || wc.CenterY > box.Bottom) continue;
                    var txt = w.JoinedText().Trim();
                    // Only a trimmed text of exactly ✓ or ✗ counts as a mark. Any other line
                    // centred in the box sets the flag that discards the box.
                    if (txt == "✓" || txt == "✗")
                    {
                        boxChecked = true; inlineText = w;
                    }
                    else hasOtherWordOnSameRow = true;
                }

                // Skip boxes that contain other text
                if (hasOtherWordOnSameRow) continue;

                // A label to the right of the box is preferred, and the left side is searched only
                // when no right-side candidate exists.
                TextLine? label = FindLabel(lines, usedLabels, box, true, settings)
                    ?? FindLabel(lines, usedLabels, box, false, settings);
                if (label is null) continue;

                var text = label.JoinedText().Trim();
                // For example, a label "X Paid" that starts left of the box's right edge makes the
                // field checked with the caption "Paid". The length check requires at least one
                // character after the "X ".
                if (!boxChecked && label.Bounds.X < box.Right && text.Length > 2 && (text[0] == 'X' || text[0] == 'x') && text[1] == ' ')
                {
                    boxChecked = true;
                    text = text.Substring(2).TrimStart();
                }
                // A caption that ends up empty drops the box without consuming its label.
                if (text.Length == 0) continue;

                // Recording both the label and the inline mark stops later boxes, and the caller
                // through usedLines, from reusing them.
                usedLabels.Add(label);
                if (inlineText is not null) usedLabels.Add(inlineText);
                var field = new FormField
                {
                    Bounds2 = PdfParserLibrary.DocumentModel.Rect.Union(box, label.Bounds),
                    Name = string.Empty,
                    Kind = FieldKind.Checkbox
                };
                // The value is ✓ when checked and null otherwise, and every field gets the same
                // fixed confidence.
                field.SetValue(boxChecked ? "✓" : null);
                field.SetCaption(text);
                field.SetConfidence(0.75);
                fields.Add(field);
            }

            // Threshold: if too few checkboxes found, this isn't a real checkbox form
            if (fields.Count < settings.GetCount05())
            {
                // Below the threshold all matches are discarded and usedLines stays the empty set
                // assigned at the start.
                return [];
            }

            // usedLines is the same set object that collected the labels and marks.
            usedLines = usedLabels;
            return fields;
        }
    }

    /// <summary>
    /// Marks every box that is part of a horizontal run of three or more. For example, boxes of
    /// width 10 at X = 0, 12 and 24 on one Y form a run (gaps of 2) and are removed, while an
    /// isolated pair is kept.
    /// </summary>
    private static List<PdfParserLibrary.DocumentModel.Rect> RemoveGridCells(List<PdfParserLibrary.DocumentModel.Rect> boxes)
    {
        var sorted = boxes.OrderBy(r => r.Y).ThenBy(r => r.X).ToList();
        var markedForRemoval = new bool[sorted.Count];

        for (int i = 0; i < sorted.Count; i++)
        {
            if (markedForRemoval[i]) continue;

            // Find all boxes on the same row (Y within 2pt, no gap > 4pt)
            var row = new List<int> { i };
            for (int j = i + 1; j < sorted.Count; j++)
            {
                if (Math.Abs(sorted[j].Y - sorted[i].Y) > 2) continue;
                // The gap is measured from the last box added to the run, so the run grows as a
                // chain. Overlapping boxes give a negative gap and still join.
                if (sorted[j].X - sorted[row[row.Count - 1]].Right > 4) continue;
                // Requires a strictly greater X than the previous member, so a box at the same X
                // cannot join the run.
                if (sorted[j].X <= sorted[row[row.Count - 1]].X) continue;
                row.Add(j);
            }

            // 3+ adjacent same-height boxes = table-like structure
            if (row.Count >= 3)
            {
                foreach (var idx in row) markedForRemoval[idx] = true;
            }
        }

        // The survivors come back in Y-then-X order, not in input order.
        return sorted.Where((rect, index) => !markedForRemoval[index]).ToList();
    }

    /// <summary>
    /// Returns the unused line nearest to the box on the requested side, measured edge to edge, or
    /// null when none fits.
    /// </summary>
    private static TextLine? FindLabel(
        List<TextLine> lines, HashSet<TextLine> usedLabels,
        PdfParserLibrary.DocumentModel.Rect box, bool labelOnRight, TuningSettings settings)
    {
        TextLine? best = null;
        var bestDist = double.MaxValue;
        var boxCY = box.Y + box.Height / 2;
        foreach (var w in lines)
        {
            if (usedLabels.Contains(w)) continue;
            // Vertical tolerance is 0.9 of the box height: for a 10pt box, a line whose centre is
            // 8pt off passes and one 10pt off fails.
            if (Math.Abs(w.Bounds.Y + w.Bounds.Height / 2 - boxCY) > box.Height * 0.9) continue;

            var dx = labelOnRight ? w.Bounds.X - box.Right : box.X - w.Bounds.Right;
            // A small overlap is allowed: for a 10pt-wide box, dx = -4 passes and dx = -6 is
            // rejected. The upper limit comes from GetRatio19.
            if (dx < -box.Width / 2 || dx > settings.GetRatio19()) continue;

            // The smallest dx wins, and on a tie the earlier line in the list is kept.
            if (dx < bestDist) { bestDist = dx; best = w; }
        }
        return best;
    }
}
