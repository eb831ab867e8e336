using System.Text;
using System.Text.RegularExpressions;

namespace InvoiceRecognition;

/// <summary>
/// The laid-out text of an invoice PDF: its words grouped into visual rows, with lookups for labels and the values
/// beside or below them, and parsers for amounts, dates and percentages.
/// </summary>
public sealed class PageText
{
    /// <summary>The visual rows, top-to-bottom per page, left-to-right within a row.</summary>
    public List<VisualRow> Rows { get; } = [];

    /// <summary>Width and height per page, in the same points as the word boxes.</summary>
    public Dictionary<int, (double Width, double Height)> PageSizes { get; } = [];

    /// <summary>The whole text, one line per row.</summary>
    public string FullText { get; private set; } = string.Empty;

    public List<int> Pages { get; } = []; // which PDF pages this covers

    /// <summary>Number format the amount parser follows, kept per thread.</summary>
    [ThreadStatic]
    private static string? TsNumberFormat;
    public static string NumberFormat { get => TsNumberFormat ?? "en-US"; set => TsNumberFormat = value; }

    private static readonly Regex ReAmount = new(@"^[1-9]\d{0,2}(\.\d{3})*,\d{2}-?$|^[1-9]\d{0,2}(,\d{3})*\.\d{2}-?$", RegexOptions.Compiled);
    private static readonly Regex ReContinuation = new(@"^\p{L}{1,9}:?$", RegexOptions.Compiled);
    private static readonly Regex ReProseWord = new(@"^\p{L}[\p{L}\p{P}]*$", RegexOptions.Compiled);

    /// <summary>Postcode before the city, e.g. "D-89073 Ulm".</summary>
    public static readonly Regex PostcodeCityRx = new(@"^(?:[A-Z]{1,3}-)?\d{4,6}\s[\p{L}][\p{L}.\s'-]*$", RegexOptions.Compiled);
    public static readonly Regex CityPostcodeRx = new(@"^[\p{L}][\p{L}.\s'-]{1,30}[,\s]+(?:[A-Z]{1,3}-)?\d{4,6}$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    private static readonly System.Globalization.CultureInfo G = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
    private static readonly System.Globalization.CultureInfo EN = System.Globalization.CultureInfo.GetCultureInfo("en-GB");

    /// <summary>European and Anglo number notation in one.</summary>
    // an amount as a value: leading minus signs, currency, the number (cents, or a whole count of up to four digits), trailing minus or bracket
    private static readonly Regex ReAmountValue = new(@"^(?<neg>-*)\(?(?:€|EUR)?(?<num>(?:[1-9]\d{0,2}(?:\.\d{3})*|0),\d{2,4}|\d{1,4})(?:€|EUR)?(?<trail>-|\))?$", RegexOptions.Compiled);
    private static readonly Regex ReAmountValueEn = new(@"^(?<neg>-*)\(?(?:\$|€|USD|EUR)?(?<num>(?:[1-9]\d{0,2}(?:,\d{3})*|0)\.\d{2,4}|\d{1,4})(?:€|EUR|USD)?(?<trail>-|\))?$", RegexOptions.Compiled);
    private static readonly Regex ReAmount2 = new(@"^-?\s?(?:[1-9]\d{0,2}(?:\.\d{3})*|0),\d{2}$|^-?\(?(?:[1-9]\d{0,2}(?:,\d{3})*|0)\.\d{2}\)?$", RegexOptions.Compiled);
    private static readonly Regex ReDmy = new(@"(\d{1,2})/(\d{1,2})/(\d{4})", RegexOptions.Compiled);
    private static readonly Regex ReDmyDot = new(@"(\d{1,2})\.(\d{1,2})\.(\d{2,4})", RegexOptions.Compiled);
    private static readonly Regex ReIso = new(@"\d{4}-\d{2}-\d{2}", RegexOptions.Compiled);
    private static readonly Regex ReUs = new(@"([A-Z][a-z]+) (\d{1,2}),\s?(\d{4})", RegexOptions.Compiled);
    private static readonly Regex ReStdDot = new(@"(\d{1,2})\.\s?([A-ZÄÖÜ][a-zäöü]+) (\d{4})", RegexOptions.Compiled);
    private static readonly Regex ReDmon = new(@"(\d{1,2})-([A-Za-zÄÖÜäöü]{3,4})-(\d{4})", RegexOptions.Compiled);

    private static readonly Dictionary<string, int> MonthNames = new(StringComparer.OrdinalIgnoreCase)
    { ["jan"] = 1, ["feb"] = 2, ["mär"] = 3, ["mar"] = 3, ["märz"] = 3, ["apr"] = 4, ["may"] = 5, ["mai"] = 5,
        ["jun"] = 6, ["jul"] = 7, ["aug"] = 8, ["sep"] = 9, ["sept"] = 9, ["oct"] = 10, ["okt"] = 10,
        ["nov"] = 11, ["dec"] = 12, ["dez"] = 12 };

    /// German 23.09.2025, ISO 2025-09-23, English "October 2, 2025", "28. September 2025", SAP 16-Dec-2022.
    public const string DateRegexText = @"(\d{1,2}\.\d{1,2}\.\d{2,4}|\d{1,2}/\d{1,2}/\d{4}|\d{4}-\d{2}-\d{2}|[A-Z][a-z]+ \d{1,2},\s?\d{4}|\d{1,2}\.\s?[A-ZÄÖÜ][a-zäöü]+ \d{4}|\d{1,2}-[A-Za-zÄÖÜäöü]{3,4}-\d{4})";

    // ---------------------------------------------------------------- build

    public static PageText FromDocument(PdfDocument doc, IReadOnlyCollection<int>? pages) => BuildPages(doc.GetDocument(), pages);

    internal static PageText BuildPages(PageTextData model, IReadOnlyCollection<int>? pages)
    {
        var pt = new PageText();
        var full = new StringBuilder();

        foreach (var pm in model.Annotations)
        {
            if (pages != null && pages.Count > 0 && !pages.Contains(pm.PageNumber)) continue;
            pt.Pages.Add(pm.PageNumber);
            pt.PageSizes[pm.PageNumber] = (pm.Width, pm.Height);

            var words = new List<PdfWord>();
            foreach (var el in pm.GetElements())
            {
                if (el is RequiredFlagHolder) continue;
                if (el is Paragraph para)
                    foreach (var line in para.Runs)
                        foreach (var w in line.Items)
                            words.Add(new PdfWord { Text = Nfc(w.Label), Box = w.Area, Page = pm.PageNumber, FontSize = w.Score });
                else if (el is TextBlockGroup group)
                    foreach (var content in group.Lines)
                        foreach (var block in content.Items)
                            foreach (var line in block.Runs)
                                foreach (var w in line.Items)
                                    words.Add(new PdfWord { Text = Nfc(w.Label), Box = w.Area, Page = pm.PageNumber, FontSize = w.Score });
            }

            // Cluster by y, tolerance ~ half a line height.
            var rows = new List<VisualRow>();
            VisualRow? cur = null;
            foreach (var w in words.Where(w => w.Text.Trim().Length > 0).OrderBy(w => w.CenterY))
            {
                var tol = Math.Max(2, 0.45 * Math.Max(w.FontSize, 1));
                if (cur == null || Math.Abs(w.CenterY - cur.CenterY) > tol)
                {
                    cur = new VisualRow(pm.PageNumber);
                    rows.Add(cur);
                }
                cur.Add(w);
            }

            MergeSplitWords(rows);

            foreach (var r in rows) r.Finish();
            foreach (var r in rows.OrderBy(r => r.CenterY))
            {
                r.Index = pt.Rows.Count;
                pt.Rows.Add(r);
                full.AppendLine(r.Text);
            }
        }

        pt.FullText = full.ToString();
        return pt;
    }

    internal static void JoinHyphenatedWords(List<PdfWord> words)
    {
        for (var i = 1; i + 1 < words.Count; i++)
        {
            var w = words[i];
            if (w.Text != "-") continue;
            var p = words[i - 1];
            var n = words[i + 1];
            var gap = 0.15 * Math.Max(w.FontSize, 1);
            if (w.Box.X - p.Box.Right > gap) continue;
            if (n.Box.X - w.Box.Right > gap) continue;
            if (p.Text.Length == 0 || n.Text.Length == 0 || !char.IsLetterOrDigit(p.Text[^1]) || !char.IsLetterOrDigit(n.Text[0])) continue;
            words[i - 1] = new PdfWord { Text = p.Text + "-" + n.Text, Box = PdfParserLibrary.DocumentModel.Rect.Union(PdfParserLibrary.DocumentModel.Rect.Union(p.Box, w.Box), n.Box), Page = p.Page, FontSize = p.FontSize };
            words.RemoveRange(i, 2);
            i--;
        }
    }

    // ------------------------------------------------------------- queries

    /// <summary>Normalisation applied to both sides of a currency comparison: trim, lower case, whitespace runs as one space.</summary>
    public static string Norm(string t) => Regex.Replace(Nfc(t).Trim().ToLowerInvariant(), @"\s+", " ");

    /// <summary>Squashing for label matching: lower case and strip all whitespace, so "In voi ce no." and "Invoiceno." both become "invoiceno.".</summary>
    public static string Squash(string t) => Regex.Replace(Nfc(t).ToLowerInvariant(), @"\s+", "");

    /// <summary>The text in Unicode normalization form C.</summary>
    public static string Nfc(string text) => text.IsNormalized(NormalizationForm.FormC) ? text : text.Normalize(NormalizationForm.FormC);

    internal static void MergeSplitWords(List<VisualRow> rows)
    {
        foreach (var row in rows.ToList())
            foreach (var comma in row.Words.Where(w => ReAmount.IsMatch(w.Text)).ToList())
                {
                    var gap = Math.Max(comma.FontSize, 1.0);
                    VisualRow? bestRow = null;
                    PdfWord? bestHead = null;
                    foreach (var r2 in rows)
                        foreach (var head in r2.Words)
                        {
                            if (head == comma || ReAmount.IsMatch(head.Text)) continue;
                            var dy = head.CenterY - comma.CenterY;
                            var left = comma.Box.X - head.Box.Right;
                            if (dy < -0.1 * gap || dy > gap || left < -0.1 * gap || left > 0.35 * gap) continue;
                            var dist = left;
                            if (bestHead != null && dist >= comma.Box.X - bestHead.Box.Right) continue;
                            bestRow = r2;
                            bestHead = head;
                        }
                    if (bestRow != null && bestHead != null)
                    {
                        var k = bestRow.Words.IndexOf(bestHead);
                        bestRow.Words[k] = new PdfWord { Text = bestHead.Text + comma.Text, Page = bestHead.Page, FontSize = bestHead.FontSize, Box = new PdfParserLibrary.DocumentModel.Rect(bestHead.Box.X, bestHead.Box.Y, Math.Max(bestHead.Box.Right, comma.Box.Right) - bestHead.Box.X, bestHead.Box.Height) };
                        row.Words.Remove(comma);
                    }
                }
        rows.RemoveAll(r => r.Words.Count == 0);
    }

    /// <summary>Strips leading spaces and colons.</summary>
    public static string TrimLabelSeparator(string text) => text.TrimStart(' ', ':');

    /// <summary>
    /// First run of words whose squashed text starts with the squashed label, without the label ending inside a word.
    /// </summary>
    public static bool TryMatchLabel(VisualRow row, string label, out int startIdx, out int endIdx)
    {
        var target = Squash(label);
        startIdx = endIdx = -1;
        if (target.Length == 0) return false;
        for (var start = 0; start < row.Words.Count; start++)
        {
            var joined = new StringBuilder();
            for (var end = start; end < row.Words.Count; end++)
            {
                joined.Append(Squash(row.Words[end].Text));
                var j = joined.ToString();
                if (j.Length < target.Length) { if (!target.StartsWith(j, StringComparison.Ordinal)) break; continue; }
                // Do not match 'þ' inside 'þýska'.
                if (!j.StartsWith(target, StringComparison.Ordinal)) break;
                if (j.Length > target.Length && char.IsLetter(j[target.Length]) && char.IsLetter(target[^1])) break;
                startIdx = start;
                endIdx = end;
                return true;
            }
        }
        return false;
    }

    public IEnumerable<VisualRow> RowsOnPage(int page) => page > 0 ? Rows.Where(r => r.Page == page) : Rows;

    /// <summary>
    /// Remainder of the label row after an inline label. A <paramref name="stopLabels"/> match cuts the row before the
    /// next column's label.
    /// </summary>
    /// <param name="row">The row that holds the label.</param>
    /// <param name="labels">The label variants.</param>
    /// <param name="start">Index of the first label word.</param>
    /// <param name="end">Index of the last label word.</param>
    /// <param name="stopLabels">Labels of the columns to the right; <c>null</c> keeps the whole row.</param>
    /// <returns>(inline, value).</returns>
    public static (string Inline, string Value) TextAfterLabel(VisualRow row, IEnumerable<string> labels, int start, int end, IEnumerable<string>? stopLabels = null)
    {
        var inline = TrimLabelSeparator(LabelTail(row, labels, start, end));
        var stop = stopLabels == null ? row.Words.Count : FirstLabelAt(row, stopLabels, end + 1);
        var value = TrimLabelSeparator((inline + " " + row.TextOf(row.Words.Skip(end + 1).Take(Math.Max(0, stop - end - 1)))).Trim());
        return (inline, value);
    }

    /// <summary>
    /// Index of the first word at or after <paramref name="from"/> where one of the labels begins, or the word count.
    /// Used to stop reading a row before it runs into the next column's label.
    /// </summary>
    public static int FirstLabelAt(VisualRow row, IEnumerable<string> labels, int from)
    {
        var all = labels as IList<string> ?? labels.ToList();
        for (var i = Math.Max(0, from); i < row.Words.Count; i++)
            foreach (var l in all)
                if (WordsMatch(row, l, i, out _)) return i;
        return row.Words.Count;
    }

    /// <summary>
    /// True when, walking back from the value word to the cluster's start, a label of <paramref name="otherLabels"/>
    /// that ends before the value is met before one of <paramref name="ownLabels"/>.
    /// </summary>
    public static bool ClaimedByOtherLabel(VisualRow row, IReadOnlyList<PdfWord> cluster, IReadOnlyList<PdfWord> valueWords, IEnumerable<string> ownLabels, IEnumerable<string> otherLabels)
    {
        if (cluster.Count == 0 || valueWords.Count == 0) return false;
        var from = row.Words.IndexOf(cluster[0]);
        var to = row.Words.IndexOf(valueWords[0]);
        if (from < 0 || to <= from) { return false; }
        var own = ownLabels as IList<string> ?? ownLabels.ToList();
        var others = otherLabels as IList<string> ?? otherLabels.ToList();
        for (var i = to - 1; i >= from; i--)
        {
            if (own.Any(l => WordsMatch(row, l, i, out var e) && e < to)) return false;
            if (others.Any(l => WordsMatch(row, l, i, out var e) && e < to)) return true;
        }
        return false;
    }

    /// <summary>
    /// Crops a matched word cluster to the occurrence of <paramref name="value"/> for parsing. The cluster is built on
    /// horizontal adjacency, so it can span a label, a glued summary-line label, and the value.
    /// </summary>
    public static List<PdfWord> NarrowToValue(IEnumerable<PdfWord> words, string value)
    {
        var ws = words.ToList();
        var target = Squash(value);
        if (target.Length == 0 || ws.Count <= 1) return ws;
        List<PdfWord>? containing = null;
        for (var size = 1; size <= ws.Count && containing == null; size++)
            for (var skip = 0; skip + size <= ws.Count; skip++)
            {
                var joined = string.Concat(ws.Skip(skip).Take(size).Select(w => Squash(w.Text)));
                if (joined == target) return ws.GetRange(skip, size);
                if (containing == null && joined.Contains(target, StringComparison.Ordinal)) containing = ws.GetRange(skip, size);
            }
        return containing ?? ws;
    }

    /// <summary>Text of the label's last word after the matched label text.</summary>
    private static string LabelTail(VisualRow row, IEnumerable<string> labels, int start, int end)
    {
        var matched = Squash(labels.FirstOrDefault(l => TryMatchLabel(row, l, out var s, out var e) && s == start && e == end) ?? string.Empty);
        var skip = matched.Length - row.Words.Skip(start).Take(end - start).Sum(w => Squash(w.Text).Length);
        var text = row.Words[end].Text;
        return skip < 0 || skip >= text.Length ? string.Empty : text[skip..];
    }

    public static bool RowHasOtherLabel(VisualRow row, IEnumerable<string> keywords, int start, int end)
    {
        foreach (var k in keywords)
            for (var i = 0; i < row.Words.Count; i++)
                if (i < start || i > end)
                    if (WordsMatch(row, k, i, out var e)) { if (e < start || i > end) return true; }
        return false;
    }

    private static bool WordsMatch(VisualRow row, string phrase, int start, out int end)
    {
        var target = Squash(phrase);
        end = -1;
        var sb = new StringBuilder();
        for (var i = start; i < row.Words.Count; i++)
        {
            sb.Append(Squash(row.Words[i].Text));
            var j = sb.ToString();
            if (j.Length >= target.Length)
            {
                if (!j.StartsWith(target, StringComparison.Ordinal)) return false;
                // Do not match 'þ' inside 'þýska'.
                if (j.Length == target.Length || !char.IsLetter(j[target.Length]) || !char.IsLetter(target[^1]))
                {
                    end = i;
                    return true;
                }
                return false;
            }
            if (!target.StartsWith(j, StringComparison.Ordinal)) return false;
        }
        return false;
    }

    /// <summary>True when the text after the label is only a short word, so the label goes on rather than holding a value.</summary>
    public static bool IsLabelContinuation(VisualRow row, IEnumerable<string> labels, int start, int end)
    {
        var before = (LabelTail(row, labels, start, end) + " " + row.TextFrom(end + 1)).Trim();
        return ReContinuation.IsMatch(before);
    }

    /// <summary>
    /// First match of the label variants in the given order, optionally limited to a row range, to rows with an amount
    /// after the label, and to matches that <paramref name="accept"/> takes.
    /// </summary>
    public (VisualRow Row, int Start, int End)? FindLabel(IEnumerable<string> labels, int page = 0, int fromIndex = 0, bool requireAmount = false, int toIndex = int.MaxValue, Func<VisualRow, int, int, bool>? accept = null)
    {
        foreach (var label in labels)
            foreach (var row in RowsOnPage(page))
            {
                if (row.Index < fromIndex || row.Index > toIndex) continue;
                if (!TryMatchLabel(row, label, out var s, out var e)) continue;
                if (requireAmount && RightmostAmount(row, e + 1) == null) continue;
                if (accept != null && !accept(row, s, e)) continue;
                return (row, s, e);
            }
        return null;
    }

    /// <summary>
    /// Like <see cref="FindLabel"/>, but yields the first accepted match of each label variant rather than only the
    /// first variant's.
    /// </summary>
    public IEnumerable<(VisualRow Row, int Start, int End)> FirstHitPerLabel(IEnumerable<string> labels, int page = 0, Func<VisualRow, int, int, bool>? accept = null)
    {
        foreach (var label in labels)
        {
            var hit = FindLabel(new[] { label }, page, 0, false, int.MaxValue, accept);
            if (hit.HasValue) yield return hit.Value;
        }
    }

    /// <summary>True when the three words before the label are prose words and at least one starts in lower case.</summary>
    public static bool IsProse(VisualRow row, int labelStart)
    {
        if (labelStart < 3) return false;
        var anyLower = false;
        for (var i = labelStart - 3; i < labelStart; i++)
        {
            var w = row.Words[i].Text;
            if (!ReProseWord.IsMatch(w)) return false;
            anyLower |= char.IsLower(w[0]);
        }
        return anyLower;
    }

    /// <summary>
    /// Groups of horizontally adjacent words on a visual row; a gap wider than three font sizes (at least 6 pt each)
    /// starts a new group.
    /// </summary>
    public static List<List<PdfWord>> Clusters(VisualRow row) => ClustersOf(row.Words);

    /// <summary>Clusters of an arbitrary word sequence.</summary>
    public static List<List<PdfWord>> ClustersOf(IEnumerable<PdfWord> words)
    {
        var clusters = new List<List<PdfWord>>();
        foreach (var w in words)
        {
            if (clusters.Count > 0)
            {
                var gap = w.Box.X - clusters[^1][^1].Box.Right;
                if (gap <= 3 * Math.Max(6, w.FontSize)) { clusters[^1].Add(w); continue; }
            }
            clusters.Add([w]);
        }
        return clusters;
    }

    /// <summary>Full clusters from <paramref name="start"/>'s cluster through <paramref name="end"/>'s, splits bridged.</summary>
    public static List<PdfWord> ClusterAround(VisualRow row, int start, int end)
    {
        var clusters = Clusters(row);
        var a = clusters.FindIndex(c => c.Contains(row.Words[start]));
        var b = clusters.FindIndex(c => c.Contains(row.Words[end]));
        if (a < 0 || b < 0) return row.Words.ToList();
        return clusters.Skip(a).Take(b - a + 1).SelectMany(c => c).ToList();
    }

    /// <summary>True when the line is a postcode and city, in either order.</summary>
    // whether a text begins with the label, spacing and case aside
    public static bool StartsWithLabel(string text, string label) => Squash(text).StartsWith(Squash(label), StringComparison.Ordinal);

    public static bool IsPostcodeLine(string line) => PostcodeCityRx.IsMatch(line) || CityPostcodeRx.IsMatch(line);

    /// <summary>
    /// Words of the first row below <paramref name="row"/>, within <paramref name="maxRows"/> rows, that lie in the
    /// band from <paramref name="left"/> to <paramref name="right"/>.
    /// </summary>
    public List<PdfWord> WordsBelow(VisualRow row, double left, double right, int maxRows = 2, bool byCenter = false)
    {
        var skipped = 0;
        foreach (var r in Rows.Where(r => r.Page == row.Page && r.CenterY > row.CenterY + 1).OrderBy(r => r.CenterY))
        {
            var ws = r.Words.Where(w => byCenter ? w.CenterX >= left && w.CenterX <= right : w.Box.Right > left && w.Box.X < right).ToList();
            if (ws.Count > 0) return ws;
            if (++skipped >= maxRows) break;
        }
        return [];
    }

    /// <summary>Words below a row's own label cell.</summary>
    public List<PdfWord> WordsBelowLabel(VisualRow row, int start, int end)
    {
        var (left, right) = CellBandOf(row, start, end);
        return WordsBelow(row, left, right, 2, byCenter: true);
    }

    /// <summary>
    /// The label's cell as a horizontal band: from 10 pt left of the label's first word to at least 160 pt further,
    /// clipped before the next word on the row, but never short of the label's own end.
    /// </summary>
    private static (double Left, double Right) CellBandOf(VisualRow row, int start, int end)
    {
        var (left, right) = (row.Words[start].Box.X - 10, Math.Max(row.Words[end].Box.Right, row.Words[start].Box.X - 10 + 160));
        if (end + 1 < row.Words.Count) right = Math.Min(right, row.Words[end + 1].Box.X - 1);
        return (left, Math.Max(right, row.Words[end].Box.Right + 2));
    }

    /// <summary>
    /// Words below the label's cell; none when the words one row further down match <paramref name="regex"/> as well.
    /// </summary>
    public List<PdfWord> SingleValueBelowLabel(VisualRow row, int start, int end, string regex)
    {
        (double Left, double Right) band;
        band = CellBandOf(row, start, end);
        var below = WordsBelow(row, band.Left, band.Right, 2, true);
        if (below.Count == 0 || string.IsNullOrEmpty(regex)) return below;
        var labelRow = Rows.FirstOrDefault(r => r.Page == row.Page && r.Words.Contains(below[0]));
        if (labelRow == null) return below;
        var farther = WordsBelow(labelRow, band.Left, band.Right, 2, true);
        return farther.Count > 0 && System.Text.RegularExpressions.Regex.IsMatch(labelRow.TextOf(farther), regex)
            ? [] : below;
    }

    public static PdfParserLibrary.DocumentModel.Rect? BoxOf(IEnumerable<PdfWord> words)
    {
        PdfParserLibrary.DocumentModel.Rect? r = null;
        foreach (var w in words) r = r == null ? w.Box : PdfParserLibrary.DocumentModel.Rect.Union(r.Value, w.Box);
        return r;
    }

    public static bool MatchesRegex(string text, string regex) => string.IsNullOrEmpty(regex) || Regex.IsMatch(text, regex);

    // ------------------------------------------------------------- parsing

    /// <param name="text">Value text, e.g. "1'234,56 €" or "$1,234.56".</param>
    /// <returns>Number, or <c>null</c> when unparsable.</returns>
    public static decimal? ParseAmount(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        var en = NumberFormat == "en-US";
        var s = Regex.Replace(text, @"(?<=\d)[\u2019'\u00a0 ](?=\d{3}(?:[\u2019'\u00a0 ]\d{3})*[.,]\d)", en ? "," : ".").Replace("\u2019", "").Replace("'", "").Replace("\u00a0", "").Replace(" ", "").Trim();
        var m = (en ? ReAmountValueEn : ReAmountValue).Match(s);
        if (!m.Success) return null;
        if (!decimal.TryParse(m.Groups["num"].Value, System.Globalization.NumberStyles.Number, en ? EN : G, out var v)) return null;
        var neg = m.Groups["neg"].Value.Length % 2 == 1;
        if (m.Groups["trail"].Success) neg = !neg;
        return neg ? -v : v;
    }

    public static decimal? RightmostAmount(VisualRow row, int fromWord = 0)
    {
        for (var i = row.Words.Count - 1; i >= fromWord; i--)
        {
            var v = ParseAmount(row.Words[i].Text);
            if (v != null) return v;
        }
        return null;
    }

    /// <returns>Parsed date, or <c>null</c>.</returns>
    public static DateTime? ParseDate(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        var m = ReDmy.Match(text);
        if (!m.Success) m = ReDmyDot.Match(text);
        if (m.Success)
        {
            var day = int.Parse(m.Groups[1].Value);
            var month = int.Parse(m.Groups[2].Value);
            var year = int.Parse(m.Groups[3].Value);
            if (year < 100) year += 2000;
            if (month is >= 1 and <= 12 && day >= 1 && day <= DateTime.DaysInMonth(year, month))
                return new DateTime(year, month, day);
        }

        m = ReIso.Match(text);
        if (m.Success && DateTime.TryParseExact(m.Value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var iso))
            return iso;

        m = ReUs.Match(text);
        if (m.Success && DateTime.TryParseExact($"{m.Groups[1].Value} {m.Groups[2].Value} {m.Groups[3].Value}", ["MMM d yyyy", "MMMM d yyyy"], EN, System.Globalization.DateTimeStyles.None, out var usdate))
            return usdate;

        m = ReStdDot.Match(text);
        if (m.Success && DateTime.TryParseExact($"{m.Groups[1].Value}. {m.Groups[2].Value} {m.Groups[3].Value}", ["d. MMMM yyyy", "d. MMM. yyyy"], G, System.Globalization.DateTimeStyles.None, out var ex))
            return ex;

        m = ReDmon.Match(text);
        if (m.Success && MonthNames.TryGetValue(m.Groups[2].Value, out var mon))
        {
            var day = int.Parse(m.Groups[1].Value);
            var year = int.Parse(m.Groups[3].Value);
            if (day >= 1 && day <= DateTime.DaysInMonth(year, mon))
                return new DateTime(year, mon, day);
        }

        return null;
    }

    public static bool ContainsDate(string text) => ReDmy.IsMatch(text) || ReDmyDot.IsMatch(text) || ReIso.IsMatch(text) || ReUs.IsMatch(text) || ReDmon.IsMatch(text);

    /// <param name="text">Percent text, e.g. "19,00 %" or "7%".</param>
    /// <returns>Parsed value, or <c>null</c>.</returns>
    public static decimal? ParsePercent(string text)
    {
        var m = Regex.Match(text, @"(\d{1,2}(?:[,.]\d{1,2})?)\s?%");
        if (!m.Success) return null;
        return decimal.TryParse(m.Groups[1].Value.Replace('.', ','), System.Globalization.NumberStyles.Number, G, out var v) ? v : null;
    }

    /// <summary>Date or period boundary (delivery-period boundaries mostly arrive as months).</summary>
    /// <param name="s">Boundary text from an invoice cell.</param>
    /// <param name="endOfMonth">When the text is a bare month, take its last day instead of its first.</param>
    /// <returns>The boundary date, or <c>null</c>.</returns>
    public static DateTime? ParsePeriodBoundary(string s, bool endOfMonth)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim().TrimEnd('.', ',');
        if (DateTime.TryParseExact(s, ["dd.MM.yy", "dd.MM.yyyy", "MMM-yy", "MMM-yyyy", "yyyy-MM"], G, System.Globalization.DateTimeStyles.None, out var m))
            return endOfMonth ? new DateTime(m.Year, m.Month, DateTime.DaysInMonth(m.Year, m.Month)) : new DateTime(m.Year, m.Month, 1);
        return ParseDate(s);
    }
}
