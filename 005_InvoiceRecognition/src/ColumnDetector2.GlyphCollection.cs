/*
 * Assigns a page's text characters to text runs for one rotation, records font shifts per run
 * order, and later rewrites glyph characters using those shifts. CollectColumnGlyphs builds each
 * run's box, column-match flag and order key, and stores a shift in fontByColumn for each run
 * whose font is found in fontLookup. It then places each non-control character into the first run
 * whose box contains its centre, adjusting its font size on the way. Glyphs in non-matching runs,
 * or in no run, go to an unassigned list. DecodeGlyphText reads the shifts stored in fontByColumn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ColumnDetector2
{
    private (List<Glyph> UnassignedGlyphs, List<(int RunIndex, List<Glyph> Glyphs)> GlyphsByRun) CollectColumnGlyphs(
        IInvoicePage page,
        IReadOnlyList<TextRun> runs,
        int rotation,
        IReadOnlyList<Annotation>? textChars,
        bool useRawBounds)
    {
        var matcher = new ColumnRunMatcher
        {
            ColumnIndex = rotation,
            Region = page,
            Layout = this
        };

        var runBoxes = runs.Select(matcher.CreateRun).ToList();
        var runMatchesColumn = runs.Select(matcher.MatchesColumn).ToList();
        var runOrders = runs.Select(matcher.CompareRunOrder).ToList();

        // Shifts are keyed by run order, so runs sharing an order key overwrite each other and the
        // last run wins.
        if (fontLookup is { Count: > 0 })
        {
            for (var runIndex = 0; runIndex < runs.Count; runIndex++)
            {
                if (fontLookup.TryGetValue(
                        CaesarDecoder.AppendFlagText(runs[runIndex].GetFontName(), runs[runIndex].IsRecodedFont()),
                        out var shift))
                {
                    fontByColumn[runOrders[runIndex]] = shift;
                }
            }
        }

        var runHasLetters = runs.Select(DelegateCache.Instance.ContainsLetterOrDigit).ToList();
        var defaultOrder = Context.Register(
            useRawBounds ? StringTable.Decode(-430486500) : StringTable.Decode(-430486508),
            false);
        var glyphsByRun = new Dictionary<int, List<Glyph>>();
        var unassigned = new List<Glyph>();
        double[]? overlapScores = null;

        // When textChars is null, the characters are read from the page itself.
        foreach (var textChar in textChars ?? matcher.Region.GetTextChars())
        {
            if (char.IsControl(textChar.GetCharacter()))
                continue;

            // Without raw bounds, the character box is rotated into the same space as the run
            // boxes so the containment test below compares like with like.
            var box = useRawBounds
                ? textChar.GetBounds()
                : RotateBox(textChar.GetBounds(), matcher.ColumnIndex, matcher.Region);
            var centerX = box.GetX() + box.GetWidth() / 2d;
            var centerY = box.GetY() + box.GetHeight() / 2d;
            var order = defaultOrder;
            var runIndex = -1;

            // The first matching run wins, and a centre within 0.5 of an edge still counts; for
            // example, centre x 10.4 fits a run starting at x 10.8.
            for (var index = 0; index < runs.Count; index++)
            {
                var runBox = runBoxes[index];
                if (centerX >= runBox.GetX() - 0.5 && centerX <= runBox.GetX() + runBox.GetWidth() + 0.5 &&
                    centerY >= runBox.GetY() - 0.5 && centerY <= runBox.GetY() + runBox.GetHeight() + 0.5)
                {
                    order = runOrders[index];
                    runIndex = index;
                    break;
                }
            }

            var fontSize = textChar.GetFontSize();
            var runHeight = runIndex >= 0 ? runBoxes[runIndex].GetHeight() : box.GetHeight();
            // Small sizes are raised toward a height-based size. Overlap scores are computed once
            // per call and only when first needed, and Clamp keeps the result between the original
            // size and 36.
            if (fontSize < options.GetRatio32())
            {
                overlapScores ??= ComputeOverlapScores(runBoxes, runHasLetters);
                var referenceHeight = runIndex >= 0 ? overlapScores[runIndex] : box.GetHeight();
                fontSize = Math.Clamp(options.GetHeightFactor() * referenceHeight, fontSize, 36d);
            }
            else if (runIndex >= 0 && runHasLetters[runIndex] &&
                     fontSize > Math.Max(runHeight, 1d) * options.GetRatio34())
            {
                // Reached when a run with letters or digits reports a size above its height (at
                // least 1) times the ratio; the size becomes height-based but never drops below
                // the small-size threshold.
                fontSize = Math.Max(options.GetHeightFactor() * runHeight, options.GetRatio32());
            }

            var glyph = new Glyph(
                textChar.GetCharacter(),
                new PdfParserLibrary.DocumentModel.Rect(box.GetX(), box.GetY(), box.GetWidth(), box.GetHeight()),
                fontSize,
                order);

            // Only runs that match this column keep their glyphs grouped by run index.
            if (runIndex >= 0 && runMatchesColumn[runIndex])
            {
                if (!glyphsByRun.TryGetValue(runIndex, out var runGlyphs))
                {
                    glyphsByRun[runIndex] = runGlyphs = new List<Glyph>();
                }
                runGlyphs.Add(glyph);
            }
            else
            {
                unassigned.Add(glyph);
            }
        }

        var heights = unassigned
            .Where(DelegateCache.Instance.IsGlyphNotWhiteSpace)
            .Select(DelegateCache.Instance.GetGlyphHeight)
            .OrderBy(DelegateCache.Instance.SortKey)
            .ToList();
        // The reference height is taken from the middle index of the ordered heights, for example
        // the third of five, and is scaled by a ratio before tall whitespace glyphs are removed
        // from the unassigned list.
        if (heights.Count > 0)
        {
            var filter = new TallWhitespaceFilter
            {
                minHeight = heights[heights.Count / 2] * options.GetRatio40()
            };
            unassigned.RemoveAll(filter.IsTallWhitespace);
        }

        return (unassigned, glyphsByRun.Select(DelegateCache.Instance.CreateGroupTuple).ToList());
    }

    private void DecodeGlyphText(List<Glyph> glyphs)
    {
        // The shift comes from the first glyph's order, so the whole list is treated as one run.
        // The list must be non-empty whenever fontByColumn has entries.
        if (fontByColumn.Count == 0 || !fontByColumn.TryGetValue(glyphs[0].GetOrder(), out var shift))
            return;

        var text = new string(glyphs.Select(DelegateCache.Instance.GetGlyphCharacter).ToArray());
        var decoded = CaesarDecoder.ApplyShift(text, shift);
        // Getting the same string instance back means there is nothing to rewrite.
        if (ReferenceEquals(decoded, text))
            return;

        // Changed glyphs are cloned before their character is set, so only the list slot changes
        // and the original glyph objects stay as they were.
        for (var index = 0; index < glyphs.Count; index++)
        {
            if (glyphs[index].GetCharacter() != decoded[index])
            {
                var glyph = glyphs[index].Clone();
                glyph.SetCharacter(decoded[index]);
                glyphs[index] = glyph;
            }
        }
    }
}
