/*
 * Builds a PageTextData for a whole document. It copies the document metadata and bookmarks, then,
 * if enabled, gathers recoded-font text from every page so CaesarDecoder can derive per-font shift
 * profiles. Each page is then laid out by one shared ColumnDetector2. Pages whose character layer
 * is sparse or garbled are rendered and passed to the recognizer in the options, which either
 * replaces or supplements the page's characters. Shared header and footer lines are resolved
 * across all layouts before each page is extracted, and whole-result passes then assign columns,
 * drop pseudo-duplicated lines, merge row fields and optionally attach form fields.
 */
using InvoiceRecognition.Services.Intelligence;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnAssigner
{
    /// <summary>
    /// Never null after construction, because a default TuningSettings is used when none is passed.
    /// </summary>
    private readonly TuningSettings options;

    public ColumnAssigner(TuningSettings settings = null)
    {
        options = settings ?? new TuningSettings();
    }

    public PageTextData ExtractPage(IInvoiceDocument document)
    {
        var result = new PageTextData();
        result.SetTitle(document.SourceName);
        result.SetAuthor(document.Info().GetAuthor());
        result.SetSubject(document.Info().GetSubject());
        result.SetKeywords(document.Info().GetKeywords());
        result.SetCreator(document.Info().GetCreator());

        // Each bookmark becomes a Candidate carrying its name, level and page index.
        foreach (NamedIndex bookmark in document.Bookmarks())
        {
            result.Candidates.Add(new Candidate(bookmark.GetName(), bookmark.GetLevel(), bookmark.GetPageIndex()));
        }

        // Stays empty when font decoding is off, so the detector then gets no font shifts.
        var profiles = new Dictionary<string, CaesarDecoder.FontShift>();
        // Filled only by the first pass, one entry per page in page order; it stays empty when
        // decoding is off, which is why the second pass checks the index before reading it.
        var pageRuns = new List<IReadOnlyList<TextRun>>();

        if (options.GetDecodeRecodedFonts())
        {
            var fontTexts = new Dictionary<string, StringBuilder>();
            for (int pageIndex = 0; pageIndex < document.PageCount(); pageIndex++)
            {
                IInvoicePage page = document.GetPage(pageIndex);
                try
                {
                    IReadOnlyList<TextRun> runs = page.GetTextRuns();
                    pageRuns.Add(runs);
                    foreach (TextRun run in runs)
                    {
                        // Only non-empty runs in recoded fonts are collected; the trailing space
                        // keeps the last word of one run from joining the first word of the next.
                        if (run.IsRecodedFont() && run.GetText().Length != 0)
                        {
                            string key = CaesarDecoder.AppendFlagText(run.GetFontName(), run.IsRecodedFont());
                            if (!fontTexts.TryGetValue(key, out StringBuilder text))
                                fontTexts[key] = text = new StringBuilder();
                            text.Append(run.GetText()).Append(' ');
                        }
                    }
                }
                finally
                {
                    page?.Dispose();
                }
            }

            // Replaces the empty dictionary with the profiles decoded from the text pooled per
            // font key.
            profiles = CaesarDecoder.DecodeDocuments(fontTexts, options);
        }

        var detector = new ColumnDetector2(options, result.Destinations, profiles);
        var layouts = new List<ColumnDetector2.PageLayout>();
        // recognizedPages lists pages where TryFindRegion returned a region, and regionsByPage
        // keeps each such region's reading boxes with their weights for MarkCoveredElements.
        var recognizedPages = new HashSet<int>();
        var regionsByPage = new Dictionary<int, List<(Rect, double)>>();

        for (int pageIndex = 0; pageIndex < document.PageCount(); pageIndex++)
        {
            IInvoicePage page = document.GetPage(pageIndex);
            try
            {
                // Characters are fetched only when a recognizer is configured; otherwise null is
                // passed on and TryFindRegion returns null at once.
                IReadOnlyList<Annotation> characters = options.GetOptions() != null ? page.GetTextChars() : null;
                RegionResult region = TryFindRegion(page, characters);
                if (region != null)
                {
                    recognizedPages.Add(pageIndex);
                    regionsByPage[pageIndex] = region.WeightedBounds;
                }

                ColumnDetector2.PageLayout layout;
                if (region == null)
                {
                    layout = detector.BuildLayout(page, pageIndex < pageRuns.Count ? pageRuns[pageIndex] : null, characters, false, 0);
                }
                else
                {
                    // When the region has IncludeHidden set, the cached runs are kept; otherwise
                    // an empty run list is passed, so only the region tokens describe the page.
                    IReadOnlyList<TextRun> runs = region.IncludeHidden
                        ? (pageIndex < pageRuns.Count ? pageRuns[pageIndex] : null)
                        : Array.Empty<TextRun>();
                    layout = detector.BuildLayout(page, runs, region.Tokens, !region.IncludeHidden, region.Index);
                }

                layouts.Add(layout);
            }
            finally
            {
                page?.Dispose();
            }
        }

        IReadOnlyList<FormField2> formFields = options.GetExtractFormFields()
            ? document.GetFormFields()
            : Array.Empty<FormField2>();
        // Holds the value GetElementSequence yields for each form field; these are compared with
        // layout indices below.
        HashSet<int> formPages = formFields.Select(DelegateCache.Instance.GetElementSequence).ToHashSet();

        (HashSet<TextLine>[] headerLines, HashSet<TextLine>[] footerLines) = ResolveSharedSides(layouts);

        for (int layoutIndex = 0; layoutIndex < layouts.Count; layoutIndex++)
        {
            // The prefix is built only when a log is attached; it ends with the 1-based page
            // number.
            if (TableDetector2.Log != null)
                TableDetector2.LogPrefix = $"{StringTable.Decode(-430486762)}{layoutIndex + 1}";

            // The last argument is true for pages that went through recognition or carry form
            // fields.
            LayoutNode node = detector.Extract(
                layouts[layoutIndex],
                headerLines[layoutIndex],
                footerLines[layoutIndex],
                recognizedPages.Contains(layoutIndex) || formPages.Contains(layoutIndex));

            if (regionsByPage.TryGetValue(layoutIndex, out List<(Rect, double)> weightedBounds))
                MarkCoveredElements(node, weightedBounds);

            result.Annotations.Add(node);
        }

        // Word repair needs both a recognizer and its own flag.
        if (options.GetOptions() != null && options.GetRepairSplitWordsFlag())
            RepairSplitWords(result, document, recognizedPages, profiles);

        // These passes run on the complete result, after every page's node has been added.
        AssignColumns(result);
        RemovePseudoDuplicatedLines(result);
        MergeRowFields(result);

        if (options.GetExtractFormFields())
            AddFieldsToRows(result, formFields);

        return result;
    }

    /// <summary>
    /// Returns null when the page should use its own text layer. Otherwise it returns recognized
    /// tokens, either replacing the page characters (full mode) or appended to them (supplement
    /// mode).
    /// </summary>
    private RegionResult TryFindRegion(IInvoicePage page, IReadOnlyList<Annotation> characters)
    {
        if (options.GetOptions() == null || characters == null)
            return null;

        // Whitespace is ignored, control characters are counted apart, and every other character
        // counts as a letter.
        int controlCount = 0;
        int letterCount = 0;
        int privateUseCount = 0;
        foreach (Annotation character in characters)
        {
            char ch = character.GetCharacter();
            if (char.IsWhiteSpace(ch))
                continue;

            if (char.IsControl(ch))
            {
                controlCount++;
                continue;
            }

            letterCount++;
            // Counts private-use characters (U+E000 to U+F8FF) and U+FFFD, which stand for glyphs
            // with no readable mapping.
            if (ch >= '\uE000' && (ch <= '\uF8FF' || ch == '\uFFFD'))
                privateUseCount++;
        }

        // Example with a minimum of 20 and a ratio of 0.3: 30 characters with 10 controls gives 10
        // > 9, so the page is garbled.
        bool garbled = controlCount + letterCount >= options.GetMinCharactersForGarbledCheck()
            && (controlCount > (controlCount + letterCount) * options.GetGarbledCharacterRatio()
                || privateUseCount > letterCount * options.GetGarbledCharacterRatio());
        bool fullRecognition = letterCount <= options.GetMaxLettersForFullRecognition() | garbled;
        // Example with limits of 10 and 200: a clean page with 50 letters is supplemented, and one
        // with 300 letters returns null.
        bool supplement = !fullRecognition && !(letterCount > options.GetMaxLettersForSupplement());
        if (!fullRecognition && !supplement)
            return null;

        double scale = options.GetRecognitionRenderScale();
        var bitmap = page.RenderBitmap(scale);
        long inkPixels = 0L;
        for (int row = 0; row < bitmap.GetHeight(); row++)
        {
            int rowOffset = row * bitmap.GetStride();
            for (int column = 0; column < bitmap.GetWidth(); column++)
            {
                // Each pixel takes 4 bytes. It counts as ink when any of its first three bytes is
                // below 250, that is, when it is not near-white.
                int index = rowOffset + column * 4;
                if (bitmap.GetData()[index] < 250 || bitmap.GetData()[index + 1] < 250 || bitmap.GetData()[index + 2] < 250)
                    inkPixels++;
            }
        }

        double minInkRatio = supplement ? options.GetMinSupplementInkRatio() : options.GetMinInkRatio();
        // Example: a 1000 by 1000 render with a ratio of 0.01 needs at least 10000 ink pixels, or
        // the page is skipped.
        if (inkPixels < (long)((double)bitmap.GetWidth() * bitmap.GetHeight() * minInkRatio))
            return null;

        IReadOnlyList<SensorReading> readings = options.GetOptions().Recognize(bitmap);
        int rotation = 0;
        // Rotations are tried only in full mode, when enabled and when IsMostlyMatched accepts the
        // first readings.
        if (!supplement && options.GetDetectRotation() && IsMostlyMatched(readings))
        {
            double bestWeight = SumScaledWeights(readings);
            foreach (int candidate in new[] { 1, 2, 3 })
            {
                IReadOnlyList<SensorReading> rotated = options.GetOptions().Recognize(RotateBitmap(bitmap, candidate));
                double weight = SumScaledWeights(rotated);
                // A rotation wins only by beating the best weight by 10% and exceeding 1.0. With a
                // best of 20 it must exceed 22; with a best of 0.5 it must exceed 1.0.
                if (weight > Math.Max(bestWeight * 1.1, 1.0))
                {
                    bestWeight = weight;
                    readings = rotated;
                    rotation = candidate;
                }
            }
        }

        // In supplement mode, centers of the visible existing characters are used to drop readings
        // that overlap text the page already has.
        List<(double, double)> existingCenters = supplement
            ? characters.Where(IsVisibleCharacter).Select(GetCharacterCenter).ToList()
            : new List<(double, double)>();

        var recognized = new List<Annotation>();
        var weightedBounds = new List<(Rect, double)>();
        foreach (SensorReading reading in readings)
        {
            var bounds = new CellBounds();
            if (reading.GetWeight() < options.GetMinReadingWeight() || reading.GetLabel().Length == 0)
                continue;

            // Dividing by the render scale converts pixel coordinates back to page units.
            bounds.Left = reading.GetKind().GetX() / scale;
            bounds.Top = reading.GetKind().GetY() / scale;
            bounds.Height = reading.GetKind().GetHeight() / scale;
            bounds.Width = reading.GetKind().GetWidth() / scale;

            if (supplement && existingCenters.Any(bounds.ContainsPoint))
                continue;

            string label = reading.GetLabel();
            // The box is split evenly among the label's characters. A 40-unit box reading "ABCD"
            // gives four 10-unit cells at Left, Left+10, Left+20 and Left+30.
            double charWidth = bounds.Width / label.Length;
            // The weight scales with line height but never drops below the GetRatio32 floor.
            double charWeight = Math.Max(bounds.Height * options.GetHeightWeightRatio(), options.GetRatio32());
            for (int k = 0; k < label.Length; k++)
            {
                recognized.Add(new Annotation(label[k], new Quad(bounds.Left + k * charWidth, bounds.Top, charWidth, bounds.Height), charWeight));
            }

            // One entry per kept reading, holding the whole line box, not the per-character cells.
            weightedBounds.Add((new Rect(bounds.Left, bounds.Top, bounds.Width, bounds.Height), reading.GetWeight()));
        }

        // If nothing survived the filters, the page falls back to the normal layout path.
        if (recognized.Count == 0)
            return null;

        // Supplement mode keeps the original characters first, followed by the recognized ones.
        IReadOnlyList<Annotation> tokens = supplement
            ? characters.Concat(recognized).ToList()
            : recognized;

        return new RegionResult(tokens, rotation, weightedBounds, supplement);
    }

    /// <summary>
    /// Filters which characters supply centers for the overlap test in supplement mode.
    /// </summary>
    private static bool IsVisibleCharacter(Annotation character) => !char.IsWhiteSpace(character.GetCharacter()) && !char.IsControl(character.GetCharacter());

    private static (double, double) GetCharacterCenter(Annotation character)
        => (character.GetBounds().X + character.GetBounds().Width / 2, character.GetBounds().Y + character.GetBounds().Height / 2);

    /// <summary>Box of a recognised text line in page points.</summary>
    private sealed class CellBounds
    {
        /// <summary>
        /// Values are in page units. ContainsPoint treats the edges as inside.
        /// </summary>
        public double Left, Top, Width, Height;

        internal bool ContainsPoint((double X, double Y) point)
            => point.X >= Left && point.X <= Left + Width && point.Y >= Top && point.Y <= Top + Height;
    }
}
