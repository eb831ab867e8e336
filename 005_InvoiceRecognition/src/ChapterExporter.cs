using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

sealed class ChapterExporter {
    private MarkdownExporter markdownExporter;
    private readonly LegacyTextRenderer crossIndustryInvoiceExporter;

    public ChapterExporter(MarkdownExporter exporter) {
        markdownExporter = exporter;
        crossIndustryInvoiceExporter = new LegacyTextRenderer {
            Options = markdownExporter.Options,
            ExcludedSymbols = markdownExporter.HiddenElements
        };
    }

    /// <summary>
    /// Splits the recognized document into named entries, either at the recognized start candidates or at headings.
    /// </summary>
    /// <param name="textData">The recognized document.</param>
    /// <param name="options">Splitting options; null falls back to defaults.</param>
    public List<StringTriple> CreateEntries(PageTextData textData,
        ProcessingOptions? options) {
        options ??= new ProcessingOptions();

        markdownExporter.Prepare(textData);
        crossIndustryInvoiceExporter.BuildIndex(textData);

        var documents = options.GetSplitAtBookmarks() &&
                      textData.Candidates.Any(x => x.EndIndex.HasValue)
            ? SplitByCandidates(textData, options)
            : SplitByHeadings(textData, options);

        var fallbackPrefix = options.GetLayout() == OutputFormat.CrossIndustryInvoice
            ? "zugferd-invoice-"
            : "factur-x-invoice-";

        const int minIndexDigits = 2;
        var indexDigitCount = Math.Max(minIndexDigits, documents.Count.ToString().Length);
        var usedFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        var renamed = new List<StringTriple>();
        for (var i = 0; i < documents.Count; i++) {
            var baseName = (i + 1).ToString().PadLeft(indexDigitCount, '0') + "_" +
                           MakeSafeFileName(documents[i].GetSecond(), options.GetMaxFileNameLength());
            var candidateFileName = baseName;
            for (var suffix = 2; !usedFileNames.Add(candidateFileName); suffix++) {
                candidateFileName = $"{baseName}_{suffix}";
            }

            var entry = documents[i].Clone();
            entry.SetFirst(fallbackPrefix + candidateFileName);
            renamed.Add(entry);
        }

        return renamed;
    }

    public List<StringTriple> ExportToDirectory(PageTextData textData,
        string outputDirectory, ProcessingOptions? options) {
        options ??= new ProcessingOptions();

        var documents = CreateEntries(textData, options);

        Directory.CreateDirectory(outputDirectory);
        foreach (var document in documents) {
            File.WriteAllText(Path.Combine(outputDirectory, document.GetFirst()),
                document.GetThird(), System.Text.Encoding.UTF8);
        }

        var invoiceLabel = textData.GetAuthor() ?? "Unsortiert";

        if (options.GetLayout() == OutputFormat.CrossIndustryInvoice) {
            var caiXml = new System.Text.StringBuilder("<InvoiceType>");
            caiXml.Append(EscapeXml(invoiceLabel)).AppendLine("</InvoiceType>");
            caiXml.AppendLine("<Pdfs>");
            foreach (var document in documents) {
                caiXml.Append("<Pdf FileName=\"").Append(Uri.EscapeDataString(document.GetFirst()))
                    .Append("\" InvoiceType=\"").Append(EscapeXml(document.GetSecond())).AppendLine("\"/>");
            }

            caiXml.AppendLine("</Pdfs>");
            File.WriteAllText(Path.Combine(outputDirectory,
                "Factur-X_CAI.xml"), LegacyTextRenderer.WrapDocument(invoiceLabel, caiXml.ToString()),
                System.Text.Encoding.UTF8);
        } else {
            var caiCsv = new System.Text.StringBuilder();
            caiCsv.AppendLine($"{StringTable.Decode(-430484513)}{invoiceLabel}");
            caiCsv.AppendLine();
            foreach (var document in documents) {
                caiCsv.AppendLine($"{StringTable.Decode(-430484506)}{document.GetSecond()}{StringTable.Decode(-430484496)}{document.GetFirst()}{StringTable.Decode(-430484485)}");
            }

            File.WriteAllText(Path.Combine(outputDirectory, "ZUGFeRD_CAI.csv"), caiCsv.ToString(), System.Text.Encoding.UTF8);
        }

        if (textData.GetTitle() != null && File.Exists(textData.GetTitle())) {
            File.Copy(textData.GetTitle(), Path.Combine(outputDirectory,
                    Path.GetFileName(textData.GetTitle())),
                true);
        }

        return documents;
    }

    private List<StringTriple> SplitByCandidates(PageTextData textData,
        ProcessingOptions options) {
        var rangeStart = FindRangeStart(textData, options);

        var mergedRecognizedInvoices = textData.Candidates
            .Where(x => x.EndIndex.HasValue && x.PageIndex >= rangeStart &&
                        x.PageIndex < rangeStart + options.GetSplitDepth())
            .DistinctBy(x => (x.Label, x.PageIndex, x.EndIndex))
            .OrderBy(x => x.EndIndex ?? 0)
            .ToList();

        var list = new List<StringTriple>();
        if (mergedRecognizedInvoices[0].EndIndex.Value > 0) {
            list.Add(CreateEntry(textData, "Anlage", 0, mergedRecognizedInvoices[0].EndIndex.Value - 1,
                options));
        }

        for (var i = 0; i < mergedRecognizedInvoices.Count; i++) {
            var startPage = mergedRecognizedInvoices[i].EndIndex.Value;
            var endPage = i + 1 < mergedRecognizedInvoices.Count
                ? mergedRecognizedInvoices[i + 1].EndIndex.Value - 1
                : textData.Annotations.Count - 1;
            if (endPage >= startPage) {
                list.Add(CreateEntry(textData,
                    !string.IsNullOrWhiteSpace(mergedRecognizedInvoices[i].Label)
                        ? mergedRecognizedInvoices[i].Label!
                        : $"{StringTable.Decode(-430484955)}{(i + 1)}", startPage,
                    endPage, options));
            }
        }

        return list;
    }

    private static int FindRangeStart(PageTextData textData,
        ProcessingOptions options) {
        var list = textData.Candidates.Where(x => x.EndIndex.HasValue)
            .GroupBy(x => x.PageIndex).OrderBy(x => x.Key)
            .Select(x => (Key: x.Key, ItemCount: x.DistinctBy(z => (z.Label, z.EndIndex)).Count()))
            .ToList();

        var bestKey = 0;
        var bestCount = 0;
        foreach (var (key, itemCount) in list) {
            if (itemCount >= options.GetMinBookmarksPerLevel()) {
                return key;
            }

            if (itemCount > bestCount) {
                bestCount = itemCount;
                bestKey = key;
            }
        }

        return bestKey;
    }

    private StringTriple CreateEntry(PageTextData textData,
        string title, int startPage, int endPage,
        ProcessingOptions options) {
        var stringBuilder = new System.Text.StringBuilder();
        for (var i = startPage; i <= endPage && i < textData.Annotations.Count; i++) {
            RenderElements(stringBuilder, textData.Annotations[i].GetElements(),
                options.GetLayout());
        }

        return new StringTriple(string.Empty, title.Trim(),
            FinishContent(stringBuilder, title.Trim(), options.GetLayout()));
    }

    private List<StringTriple> SplitByHeadings(PageTextData textData,
        ProcessingOptions options) {
        var pagesOfCurrentInvoice = new List<StringTriple>();
        var stringBuilder = new System.Text.StringBuilder();
        var title = textData.GetAuthor() ?? "Anlage";
        var headingSeen = false;
        foreach (var page in textData.Annotations) {
            foreach (var element in page.GetElements()) {
                if (element is Heading heading &&
                    heading.Level <= options.GetSplitDepth()) {
                    if (stringBuilder.Length > 0 | headingSeen) {
                        pagesOfCurrentInvoice.Add(new StringTriple(string.Empty, title,
                            FinishContent(stringBuilder, title, options.GetLayout())));
                    }

                    stringBuilder = new System.Text.StringBuilder();
                    title = heading.GetText().Replace('\n', ' ');
                    headingSeen = true;
                }

                RenderElements(stringBuilder, [element], options.GetLayout());
            }
        }

        if (stringBuilder.Length > 0) {
            pagesOfCurrentInvoice.Add(new StringTriple(string.Empty, title,
                FinishContent(stringBuilder, title, options.GetLayout())));
        }

        return pagesOfCurrentInvoice;
    }

    private void RenderElements(System.Text.StringBuilder builder,
        IEnumerable<ElementBase> elements, OutputFormat format) {
        if (format == OutputFormat.CrossIndustryInvoice) {
            crossIndustryInvoiceExporter.RenderSymbols(builder, elements);
        } else {
            markdownExporter.WriteElements(builder, elements);
        }
    }

    private static string FinishContent(System.Text.StringBuilder content, string title,
        OutputFormat format) {
        return format != OutputFormat.CrossIndustryInvoice
            ? content.ToString().TrimEnd()
            : LegacyTextRenderer.WrapDocument(title, content.ToString());
    }

    private static string EscapeXml(string value) {
        return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
    }

    /// <summary>
    /// Converts an arbitrary string into a file name made of letters, digits and dashes (German umlauts transliterated)
    /// and caps it at <paramref name="maxLength"/> characters.
    /// </summary>
    internal static string MakeSafeFileName(string title, int maxLength) {
        var sb = new System.Text.StringBuilder();
        var input = title.Trim();
        foreach (var c in input) {
            switch (c) {
                case 'ä': sb.Append("ae"); continue;
                case 'ö': sb.Append("oe"); continue;
                case 'ü': sb.Append("ue"); continue;
                case 'Ä': sb.Append("Ae"); continue;
                case 'Ö': sb.Append("Oe"); continue;
                case 'Ü': sb.Append("Ue"); continue;
                case 'ß': sb.Append("ss"); continue;
            }

            if (char.IsLetterOrDigit(c)) {
                sb.Append(c);
            } else if (c is ' ' or '-' or '.' or '_') {
                if (sb.Length > 0 && sb[^1] != '-') {
                    sb.Append('-');
                }
            }
        }

        var result = sb.ToString().Trim('-', '.');
        if (result.Length > maxLength) {
            result = result[..maxLength].Trim('-', '.');
        }

        return result.Length > 0 ? result : "invoice";
    }
}
