/*
 * Merges text lines into row regions. Lines are visited bottom-first, then left to right, and each
 * joins the first region whose baseline or vertical span matches it, or else starts a new region.
 * Regions grow as lines join and are returned sorted by Y.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class TextLineGrouper
{
    /// <summary>
    /// Groups nearby tokens on the same visual row into lines.
    /// </summary>
    public static List<Region> GroupLines(List<TextLine> lines, TuningSettings settings)
    {
        List<Region> regions = new();

        foreach (TextLine block in lines.OrderBy(t => t.Bounds.Bottom).ThenBy(t => t.Bounds.X))
        {
            // The largest item score, floored at 1, serves as the line's size; a line with no
            // items makes Max throw.
            double maxFontSize = Math.Max(block.Items.Max(hit => hit.Score), 1.0);
            // The first match wins; with size 10, rank 12 and tolerance ratio 0.5, bottoms up to 6
            // apart join.
            Region? region = regions.FirstOrDefault(candidate =>
                Math.Abs(block.Bounds.Bottom - candidate.GetBounds().Bottom) <= Math.Max(maxFontSize, candidate.GetRank()) * settings.GetBaselineToleranceRatio()
                || (block.Bounds.VerticalOverlap(candidate.GetBounds()) / Math.Max(Math.Min(block.Bounds.Height, candidate.GetBounds().Height), 0.1) >= settings.GetMinRowOverlapRatio()
                && Math.Max(block.Bounds.Height, candidate.GetBounds().Height) <=
                Math.Max(block.Bounds.Height <= candidate.GetBounds().Height ? maxFontSize : candidate.GetRank(), 1.0) * settings.GetMaxRowHeightRatio()));

            if (region is null)
            {
                region = new Region();
                region.SetBounds(block.Bounds);
                region.SetRank(maxFontSize);
                regions.Add(region);
            }

            region.GetChildren().Add(block);
            // Widening the bounds after each join means later lines are compared against the
            // enlarged row.
            region.SetBounds(PdfParserLibrary.DocumentModel.Rect.Union(region.GetBounds(), block.Bounds));
            region.SetRank(Math.Max(region.GetRank(), maxFontSize));
        }

        return regions.OrderBy(candidate => candidate.GetBounds().Y).ToList();
    }
}
