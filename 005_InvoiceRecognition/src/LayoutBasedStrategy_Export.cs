/*
 * Builds a page's layout result from its text lines, runs and graphics by passing lines through
 * successive detectors. Each stage (blocks, tables, column groups, checkboxes, paragraphs)
 * consumes some lines and hands only the leftovers to the next, so reordering stages changes which
 * element claims a line. The excluded and forced line sets are shared through one filter object,
 * which also resolves paragraphs once its resolver is set. Extra-line nodes, graphic capture
 * regions and optional clusters are appended, and the collected elements are then applied to the
 * settings object that is returned.
 */
using InvoiceRecognition.Services.Intelligence;
using System;
using System.Collections.Generic;
using System.Linq;
using PdfParserLibrary;

internal sealed partial class ColumnDetector2
{
    public LayoutNode Extract(ColumnDetector2.PageLayout page, HashSet<TextLine> excludedBlocks, HashSet<TextLine> forcedBlocks, bool simplified)
    {
        var exclusionFilter = new BlockExclusionFilter();
        exclusionFilter.ExcludedBlocks = excludedBlocks;
        exclusionFilter.ConsumedBlocks = forcedBlocks;
        exclusionFilter.Layout = this;
        var result = page.GetSettings();
        var lines = page.GetLines();
        // With no regular or extra lines, the settings are returned as they are, skipping every
        // post-processing step.
        if (lines.Count == 0 && page.GetExtraLines().Count == 0)
            return result;

        // Picks the fragment measure carrying the most text: with fragments of measure 10
        // totalling 300 characters and measure 12 totalling 40, the result is 10. With no
        // fragments it is the type's default value, and FragmentOversizedItems uses it later.
        var dominantFragmentSize = lines
            .SelectMany(line => DelegateCache.Instance.GetLineFragments(line))
            .GroupBy(hit => DelegateCache.Instance.GetPrimaryMeasure(hit))
            .OrderByDescending(group => DelegateCache.Instance.SumTextLengthsByDouble(group))
            .Select(group => DelegateCache.Instance.GetGroupKeyValue(group))
            .FirstOrDefault();

        List<TextLine> filteredLines;
        // When both sets are empty the original list is reused instead of being filtered and
        // copied.
        if (exclusionFilter.ExcludedBlocks.Count == 0 && exclusionFilter.ConsumedBlocks.Count == 0)
            filteredLines = lines;
        else
            filteredLines = lines.Where(exclusionFilter.IsIncluded).ToList();
        // BuildBlocks returns the blocks and the lines they did not absorb; only those unabsorbed
        // lines continue.
        var blockResult = new OpenItemLinesDetector(options, Context).BuildBlocks(filteredLines);
        var blocks = blockResult.Item1;
        var remainingLines = blockResult.Item2;

        List<TextBlockGroup> tableGroups;
        List<TextLine> linesAfterTables;
        if (!options.GetDetectTables())
        {
            tableGroups = new List<TextBlockGroup>();
            linesAfterTables = remainingLines;
        }
        else
        {
            // Table planning also sees the raw page runs and uses the page width and height held
            // by the settings.
            var tableResult = new TableDetector(options, Context).PlanSegments(page.GetRuns(), remainingLines, result.Width, result.Height);
            tableGroups = tableResult.Item1;
            linesAfterTables = tableResult.Item2;
        }
        // Splits are computed even when table detection is off, because AssignClusters still uses
        // them at the end.
        var columnSplits = ColumnDetector.FindColumnSplits(linesAfterTables, options);

        List<TextBlockGroup> columnGroups;
        List<TextLine> freeLines;
        if (!options.GetDetectTables())
        {
            columnGroups = new List<TextBlockGroup>();
            freeLines = linesAfterTables;
        }
        else
        {
            var columnResult = new TableDetector2(options, Context).SplitIntoColumns(linesAfterTables, columnSplits);
            columnGroups = columnResult.Item1;
            freeLines = columnResult.Item2;
        }
        // Rearrangement runs only when some lines were excluded or forced.
        if (exclusionFilter.ExcludedBlocks.Count > 0 || exclusionFilter.ConsumedBlocks.Count > 0)
            ArrangeBlocks(tableGroups.Concat(columnGroups).ToList(), exclusionFilter.ExcludedBlocks, exclusionFilter.ConsumedBlocks);
        var groups = MergeAdjacentPairs(tableGroups.Concat(columnGroups).ToList());

        var formFields = new List<FormField>();
        // Simplified mode skips checkbox extraction. Lines the extractor visited are dropped from
        // the free lines so they do not also end up in paragraphs.
        if (options.GetExtractCheckboxes() && !simplified)
        {
            var mergeResult = new MergeResult();
            var groupElements = groups.Cast<ElementBase>().ToList();
            formFields = CheckboxExtractor.ExtractCheckboxes(page.GetRuns(), freeLines, groupElements, options, out mergeResult.visited);
            if (mergeResult.visited.Count > 0)
                freeLines = freeLines.Where(mergeResult.IsUnvisited).ToList();
        }
        // The resolver must be assigned before ResolveElement runs on the paragraphs.
        exclusionFilter.Resolver = new BlockMerger();
        var graphicBounds = page.GetGraphics().Where(exclusionFilter.IsOffPage).Select(placement => DelegateCache.Instance.CreateRectangle(placement)).ToList();
        var paragraphs = BuildColumns(freeLines, graphicBounds);
        MergeSingleBlockColumns(paragraphs);

        // Elements are collected in this order: paragraphs, groups, blocks, form fields, then
        // excluded and forced lines.
        var elements = paragraphs.Select(exclusionFilter.ResolveElement).ToList();
        elements.AddRange(groups);
        elements.AddRange(blocks);
        elements.AddRange(formFields);
        elements.AddRange(CreateElements(exclusionFilter.ExcludedBlocks, true));
        elements.AddRange(CreateElements(exclusionFilter.ConsumedBlocks, false));

        foreach (var extraLine in page.GetExtraLines())
        {
            var hits = extraLine.Items;
            var node = new EmptyNode
            {
                Bounds2 = extraLine.Bounds,
                Lines = new List<TextLine> { extraLine }
            };
            // Column and size are each the key whose items carry the most text. First throws if an
            // extra line has no items.
            node.DominantColumn = hits.GroupBy(hit => DelegateCache.Instance.GetFragmentColumn(hit)).OrderByDescending(group => DelegateCache.Instance.SumTextLengthsByInt(group)).First().Key;
            node.DominantSize = hits.GroupBy(hit => DelegateCache.Instance.GetSecondaryMeasure(hit)).OrderByDescending(group => DelegateCache.Instance.SumTextLengthsForYGroup(group)).First().Key;
            node.SetConfidence(0.7);
            elements.Add(node);
        }

        foreach (var placement in page.GetGraphics())
        {
            var centerTest = new CenterInside();
            centerTest.region = placement;
            // A graphic becomes a capture region when its row is at most zero or its row or column
            // exceeds GetCount06.
            if (centerTest.region.GetRow() <= 0 || centerTest.region.GetRow() > options.GetCount06() || centerTest.region.GetColumn() > options.GetCount06())
            {
                var containedCount = lines.Count(centerTest.IsCenterInside);
                var capture = new CaptureState();
                capture.Bounds2 = new PdfParserLibrary.DocumentModel.Rect(centerTest.region.GetOrigin().GetX(), centerTest.region.GetOrigin().GetY(), centerTest.region.GetOrigin().GetWidth(), centerTest.region.GetOrigin().GetHeight());
                capture.SetStart(centerTest.region.GetRow());
                capture.SetEnd(centerTest.region.GetColumn());
                // The capture is locked once the number of lines centred inside it reaches
                // GetCount07. For example, a threshold of 3 with three centred lines locks it.
                capture.SetLocked(containedCount >= options.GetCount07());
                elements.Add(capture);
            }
        }

        var compactChunkCount = page.GetRuns().Count(chunk => DelegateCache.Instance.IsCompactChunk(chunk));
        // Clustering is skipped in simplified mode and when the page has 50 or more compact
        // chunks.
        if (options.GetDetectBlockClusters() && !simplified && compactChunkCount < 50)
            elements.AddRange(ClusterDetector.ClusterBlocks(page.GetRuns(), lines, groups.Cast<ElementBase>().ToList(), result.Width, result.Height, options));
        // The three post-processing steps run on the same settings object in this order before it
        // is returned.
        AssignClusters(result, elements, columnSplits);
        FragmentOversizedItems(result, elements, dominantFragmentSize);
        AssignCaptureValues(result);
        return result;
    }
}
