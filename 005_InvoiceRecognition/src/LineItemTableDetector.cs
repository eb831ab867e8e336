/*
 * Builds a PageLayout for one invoice page by choosing a quarter-turn rotation (given or inferred
 * from the text runs), swapping page dimensions when needed, grouping glyphs into lines and
 * clustering glyph groups into nearby blocks. A GridCellMapper carries the page, this detector and
 * the rotation, and maps vector paths and images into the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed partial class ColumnDetector2 {
    private static readonly Regex textPattern = new(StringTable.Decode(-430486136), RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private TuningSettings options;
    private ColumnList Context;
    private IReadOnlyDictionary<string, CaesarDecoder.FontShift> fontLookup;
    private readonly Dictionary<int, CaesarDecoder.FontShift> fontByColumn;
    public ColumnDetector2(TuningSettings settings, ColumnList context, IReadOnlyDictionary<string, CaesarDecoder.FontShift> fontMap = null)
    {
        options = settings;
        Context = context;
        fontLookup = fontMap;
        fontByColumn = new Dictionary<int, CaesarDecoder.FontShift>();
    }

    public PageLayout BuildLayout(IInvoicePage page,
        IReadOnlyList<TextRun> textRuns,
        IReadOnlyList<Annotation> annotations,
        bool forceRotation, int rotation)
    {
        GridCellMapper mapper = new GridCellMapper();
        mapper.extent = page;
        mapper.owner = this;
        IReadOnlyList<TextRun> runs = textRuns ?? page.GetTextRuns();
        // Rotation counts quarter turns; with forceRotation the caller's value is used unchecked,
        // otherwise it is inferred from the runs, which fall back to page.GetTextRuns() when null.
        mapper.columnIndex = forceRotation ? rotation : DetectRotation(runs);
        double width = page.Width();
        double height = page.Height();
        // Turns 1 and 3 put the page on its side, so width and height trade places; 0 and 2 keep
        // them.
        if (mapper.columnIndex == 1 || mapper.columnIndex == 3)
        {
            double swap = height;
            height = width;
            width = swap;
        }
        LayoutNode layout = new LayoutNode
        {
            Page = page.PageIndex() + 1,
            Top = 0,
            Bottom = height,
            Width = width,
            Height = height,
        };
        layout.SetPageRotation(page.Rotation());
        layout.SetContentRotation(mapper.columnIndex * 90);
        var (glyphs, glyphGroups) = CollectColumnGlyphs(page, runs, mapper.columnIndex, annotations, forceRotation);
        List<TextLine> lines;
        if (glyphs.Count == 0)
            lines = new List<TextLine>();
        else
            lines = GroupIntoColumns(glyphs);
        MergeHeaderFragments(lines);
        List<TextLine> clusters = ClusterRects(glyphGroups);
        IReadOnlyList<Chunk> chunks;
        if (options.GetDetectTables() && lines.Count > 0)
            chunks = page.GetPaths().Select(mapper.MapChunk).ToList();
        else
            chunks = Array.Empty<Chunk>();
        IReadOnlyList<Placement> images;
        // Images are left out whenever rotation is forced.
        if (!forceRotation)
            images = page.GetImages().Where(mapper.IsAboveThreshold).Select(mapper.MoveToCell).ToList();
        else
            images = Array.Empty<Placement>();
        return new PageLayout(layout, lines, clusters, chunks, images);
    }

    /// <summary>
    /// Counts non-whitespace characters per run rotation, putting out-of-range rotations under 0,
    /// and returns 0 below 40 characters. Otherwise it returns 1, then 3, the first whose count
    /// reaches total times GetRatio05(). For example, 100 characters with 60 at rotation 3 and a
    /// ratio of 0.5 give 3. It never returns 2.
    /// </summary>
    private int DetectRotation(IReadOnlyList<TextRun> textRuns)
    {
        long total = 0;
        long[] byPosition = [0, 0, 0, 0];
        foreach (TextRun run in textRuns)
        {
            int count = run.GetText().Count(ch => !char.IsWhiteSpace(ch));
            total += count;
            byPosition[run.GetRotation() is >= 0 and <= 3 ? run.GetRotation() : 0] += count;
        }
        if (total < 40) return 0;
        for (int position = 1; position <= 3; position += 2)
            if (byPosition[position] >= total * options.GetRatio05()) return position;
        return 0;
    }

    /// <summary>
    /// For turns 1 and 3, width and height trade places and one coordinate is measured from the far
    /// page edge (height for 1, width for 3); any other value returns the box unchanged.
    /// </summary>
    private static Quad RotateBox(Quad box, int rotation, IInvoicePage page) => rotation switch
    {
        1 => new Quad(page.Height() - box.GetMaxY(), box.GetX(), box.GetHeight(), box.GetWidth()),
        3 => new Quad(box.GetY(), page.Width() - box.GetMaxX(), box.GetHeight(), box.GetWidth()),
        _ => box,
    };

    /// <summary>
    /// Walks groups by ascending Index, merging each into the last cluster when its bounds lie
    /// within twice its largest glyph scale (floored at 1) of that cluster's running bounds. A
    /// scale of 0.5 gives a threshold of 2.
    /// </summary>
    private List<TextLine> ClusterRects(List<(int Index, List<Glyph> Glyphs)> groups)
    {
        List<List<Glyph>> clusters = new();
        var bounds = new PdfParserLibrary.DocumentModel.Rect();
        foreach ((_, List<Glyph> groupGlyphs) in groups.OrderBy(group => group.Index))
        {
            PdfParserLibrary.DocumentModel.Rect groupBounds = UnionAll(groupGlyphs.Select(glyph => glyph.GetBounds()));
            double size = Math.Max(groupGlyphs.Max(glyph => glyph.GetScale()), 1.0);
            if (clusters.Count > 0 && RectDistance(bounds, groupBounds) <= size * 2)
            {
                clusters[^1].AddRange(groupGlyphs);
                bounds = PdfParserLibrary.DocumentModel.Rect.Union(bounds, groupBounds);
            }
            else
            {
                clusters.Add(groupGlyphs.ToList());
                bounds = groupBounds;
            }
        }
        // Clusters for which SegmentWords returns null are dropped.
        return clusters.Select(cluster => SegmentWords(cluster)).Where(line => line != null).Select(line => line).ToList();
    }
}
