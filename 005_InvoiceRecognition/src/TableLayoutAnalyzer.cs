/*
 * Finds table-like regions in a parsed page layout and ranks them by a heuristic score.
 * DetectTables takes the leaf elements that have text lines and proposes candidates three ways:
 * each element alone, clusters of side-by-side elements, and vertical chains of short elements at
 * two gap thresholds. AddCandidate merges each proposal's lines into rows and scores them with
 * ComputeLayoutSignature. Candidates below minScore are dropped, and the rest are kept from
 * highest score down, skipping any that overlap an already kept one by 60% or more.
 */
using InvoiceRecognition.Services.Intelligence;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PdfParserLibrary.DocumentModel;

internal static partial class TableLayoutAnalyzer
{
    /// <summary>
    /// Matches one token shaped like a number: optional parentheses, one currency symbol, a sign,
    /// separators and a trailing percent, e.g. "(€1,234.50)" or "-12%"; a digit must follow any
    /// sign.
    /// </summary>
    [GeneratedRegex("^\\(?[$€£]?\\s?[+-]?\\d[\\d.,]*\\)?\\s?%?$")]
    private static partial Regex AmountPattern();

    /// <summary>
    /// Matches dates of one or two digits, then one or two digits, then a two- or four-digit year,
    /// separated by dots or slashes (e.g. "3/07/2024"), or ISO dates like "2024-07-03".
    /// </summary>
    [GeneratedRegex("^\\d{1,2}[./]\\d{1,2}[./](\\d{2}|\\d{4})$|^\\d{4}-\\d{2}-\\d{2}$")]
    private static partial Regex DatePattern();

    public static List<TableCandidate> DetectTables(LayoutNode layout, double minScore, bool useNumericFilter)
    {
        // Only elements passing IsLeafElement that yield at least one line become groups; all
        // three proposal passes work on this list.
        List<TextGroup> list = (from blk in layout.GetElements()
                                where IsLeafElement(blk)
                                select new TextGroup(blk, CollectLines(blk)) into grp
                                where grp.Lines.Count > 0
                                select grp).ToList();
        List<TableCandidate> list2 = new List<TableCandidate>();
        // With useNumericFilter set, groups that IsJustifiedText flags are not proposed on their
        // own.
        foreach (TextGroup item in list.Where(r => !useNumericFilter || !IsJustifiedText(r.Lines)))
        {
            AddCandidate(list2, StringTable.Decode(-430485893), [item]);
        }

        // Side-by-side clusters are proposed only with two or more members and, with the filter
        // on, only when fewer than two members are flagged by IsJustifiedText.
        List<List<TextGroup>> list3 = FindConnectedComponents(list, (r, other) => AreSideBySide(r.Bounds, other.Bounds));
        foreach (List<TextGroup> rg in from rg in list3
                                       where rg.Count >= 2 && (!useNumericFilter || rg.Count(e => IsJustifiedText(e.Lines)) < 2)
                                       select rg)
        {
            AddCandidate(list2, StringTable.Decode(-430485881), rg);
        }

        // Chains use only groups of one or two lines. Each threshold multiplies the larger item
        // Score of the pair, so 2.5 joins groups across wider vertical gaps than 1.2, and the same
        // chain can be proposed at both thresholds.
        List<TextGroup> list5 = list.Where(r => r.Lines.Count <= 2).ToList();
        double[] array = [1.2, 2.5];
        foreach (double threshold in array)
        {
            foreach (List<TextGroup> bx in from bx in FindConnectedComponents(list5, (r, other) => IsNear(r, other, threshold))
                                           where bx.Count >= 3
                                           select bx)
            {
                AddCandidate(list2, StringTable.Decode(-430485867), bx);
            }
        }

        List<TableCandidate> list6 = new List<TableCandidate>();
        // Walking candidates in descending score order means a kept candidate always outscores any
        // later one it overlaps at ratio 0.6 or more.
        IEnumerable<TableCandidate> source = list2.Where(p => p.Score >= minScore).OrderByDescending(p => p.Score);
        foreach (TableCandidate group in source)
        {
            if (!list6.Any(m => OverlapRatio(m.Bounds, group.Bounds) >= 0.6))
            {
                list6.Add(group);
            }
        }

        return list6;
    }

    /// <summary>
    /// Groups, empty nodes and text blocks count as leaves; a visual element counts only when
    /// visible; any other element type is skipped.
    /// </summary>
    private static bool IsLeafElement(ElementBase element)
    {
        return element is ElementGroup
            || element is EmptyNode
            || element is TextBlock2
            || (element is VisualElement visual && visual.GetVisible());
    }

    private static void AddCandidate(List<TableCandidate> candidates, string label, List<TextGroup> groups)
    {
        // Fewer than three merged rows, or a score of zero, yields no candidate. The bounds are
        // the union of the groups' element bounds, not of the line bounds.
        List<TextLine> list = MergeRows(groups.SelectMany(it => it.Lines));
        if (list.Count < 3)
        {
            return;
        }

        var (num, text) = ComputeLayoutSignature(list);
        if (num <= 0.0)
        {
            return;
        }

        Rect bounds = groups.Select(k => k.Bounds).Aggregate(Rect.Union);
        candidates.Add(new TableCandidate(num, label, text, bounds, Truncate(list[0])));
    }

    /// <summary>
    /// Looks only at lines with at least four items and returns false if there are fewer than
    /// three. It also returns false when at least 30% of them end in an amount. Otherwise it is
    /// true when at least 60% end within twice the tolerance of the rightmost edge, where tolerance
    /// is the largest item Score, at least 1. Example: 10 lines with 7 near the edge gives 70 &gt;=
    /// 60, so true.
    /// </summary>
    private static bool IsJustifiedText(List<TextLine> lines)
    {
        List<TextLine> list = lines.Where(s => s.Items.Count >= 4).ToList();
        if (list.Count < 3)
        {
            return false;
        }

        if (list.Count(t => AmountPattern().IsMatch(t.Items[t.Items.Count - 1].Label)) * 10 >= list.Count * 3)
        {
            return false;
        }

        double tolerance = Math.Max(list.SelectMany(mx => mx.Items).Max(r => r.Score), 1.0);
        double rightEdge = list.Max(l => l.Bounds.Right);
        return list.Count(r => r.Bounds.Right >= rightEdge - tolerance * 2.0) * 10 >= list.Count * 6;
    }

    /// <summary>
    /// A text block yields the members of all its fragments in order; a paragraph returns its own
    /// member list; anything else gives an empty list, which the caller filters out.
    /// </summary>
    private static List<TextLine> CollectLines(ElementBase element)
    {
        if (!(element is TextBlock2 textBlock))
        {
            Paragraph paragraph = element as Paragraph;
            if (paragraph != null)
            {
                return paragraph.Members;
            }

            return new List<TextLine>();
        }

        return textBlock.Fragments.SelectMany((Fragment br) => br.Members).ToList();
    }

    /// <summary>
    /// Returns a score in [0,1] and a text breakdown of six features. It needs at least three
    /// lines, or it returns (0, empty). Each line needs at least one item, since first and last
    /// labels are read. Tolerance is the median item Score, floored at 1.
    /// </summary>
    public static (double, string) ComputeLayoutSignature(List<TextLine> lines)
    {
        int num = lines.Count;
        if (num < 3)
        {
            return (0.0, string.Empty);
        }

        List<SearchHit> list2 = lines.SelectMany((TextLine b) => b.Items).OrderBy(d => d.Score).ToList();
        double tolerance = Math.Max(list2[list2.Count / 2].Score, 1.0);
        List<string> list3 = (from bb in lines
                              select bb.Items[0].Label).ToList();
        // First-column feature: share of lines whose first label is an amount or date, raised to
        // the share of the commonest digit shape containing 'd'. E.g. first labels "1.", "2.",
        // "3.", "A", "B" give shape "d." three times out of five, so 0.6.
        double item = list3.Count(IsValueToken) / (double)num;
        var enumerable = (from it in list3
                          group it by ToDigitPattern(it) into m
                          where m.Key.Contains('d')
                          orderby m.Count() descending
                          select m).FirstOrDefault();
        if (enumerable != null)
        {
            item = Math.Max(item, (double)enumerable.Count() / num);
        }

        // The same measure, taken on the last label of each line.
        List<string> list4 = (from mx in lines
                              select mx.Items[mx.Items.Count - 1].Label).ToList();
        double item2 = (double)list4.Count(IsValueToken) / num;
        var enumerable2 = (from move in list4
                           group move by ToDigitPattern(move) into i1
                           where i1.Key.Contains('d')
                           orderby i1.Count() descending
                           select i1).FirstOrDefault();

        if (enumerable2 != null)
        {
            item2 = Math.Max(item2, (double)enumerable2.Count() / num);
        }

        double maxRight = lines.Max(rg => rg.Bounds.Right);
        // Share of lines, leaving out the last one, whose right edge stops more than 2.5
        // tolerances short of the rightmost line; the divisor num-1 is at least 2.
        double item3 = (double)lines.Take(num - 1).Count((TextLine b) => maxRight - b.Bounds.Right > 2.5 * tolerance) / (num - 1);
        // Two or more columns give the full 1.0; one column gives 0.5.
        double item4 = Math.Min(1.0, CountColumns(lines, tolerance) / 2.0);
        double item5 = (double)lines.Count((TextLine b) => HasInternalGap(b, tolerance)) / num;
        // Share of lines with an item of two or more characters ending in a colon, such as
        // "Total:".
        double item6 = (double)lines.Count((TextLine b) => b.Items.Any((SearchHit br) => br.Label.Length >= 2 && br.Label.EndsWith(':'))) / num;
        // The weights sum to 1.15, so the result is capped at 1.0; e.g. every feature at 0.5 gives
        // 0.575.
        double num2 = Math.Min(1.0, 0.2 * item + 0.2 * item2 + 0.15 * item3 + 0.3 * item4 + 0.15 * item5 + 0.15 * item6);
        // The number format for the breakdown text comes from the string table.
        string format = StringTable.Decode(-430485611);
        return (num2, "Val="
            + item.ToString(format)
            + " GS="
            + item2.ToString(format)
            + " Width="
            + item3.ToString(format)
            + " ColWidth="
            + item4.ToString(format)
            + " Variance="
            + item5.ToString(format)
            + " Monotonic="
            + item6.ToString(format));
    }

    /// <summary>
    /// Lines are visited by ascending bottom edge. Each joins the first row whose last added line
    /// has a bottom within 0.35 times the line's largest item Score (at least 1); otherwise it
    /// starts a new row. Each row becomes one line with items sorted left to right and the union of
    /// the bounds, and rows are returned ordered by Y.
    /// </summary>
    private static List<TextLine> MergeRows(IEnumerable<TextLine> lines)
    {
        List<List<TextLine>> rows = new List<List<TextLine>>();
        foreach (TextLine item in lines.OrderBy(b => b.Bounds.Bottom))
        {
            double num = Math.Max(item.Items.Max(w => w.Score), 1.0);
            List<TextLine> list = rows.FirstOrDefault(itt => Math.Abs(item.Bounds.Bottom - itt[itt.Count - 1].Bounds.Bottom) <= num * 0.35);
            if (list == null)
            {
                rows.Add(list = new List<TextLine>());
            }

            list.Add(item);
        }

        return (from b in rows
                select new TextLine
                {
                    Items = b.SelectMany(l => l.Items).OrderBy(w => w.Area.X).ToList(),
                    Bounds = b.Select(p => p.Bounds).Aggregate(Rect.Union)
                } into j
                orderby j.Bounds.Y
                select j).ToList();
    }

    /// <summary>
    /// Breadth-first labelling: isConnected is tested from each dequeued item against every
    /// unlabelled item, so the cost is quadratic in the item count. Every item lands in exactly one
    /// component, so singletons are returned too. Components come in order of their first member,
    /// with items in input order.
    /// </summary>
    private static List<List<TextGroup>> FindConnectedComponents(List<TextGroup> items, Func<TextGroup, TextGroup, bool> isConnected)
    {
        int[] labels = new int[items.Count];
        Array.Fill(labels, -1);
        int num = 0;
        for (int i = 0; i < items.Count; i++)
        {
            if (labels[i] != -1)
            {
                continue;
            }

            labels[i] = num;
            Queue<int> queue = new Queue<int>();
            queue.Enqueue(i);
            while (queue.Count > 0)
            {
                int num2 = queue.Dequeue();
                for (int j = 0; j < items.Count; j++)
                {
                    if (labels[j] == -1 && isConnected(items[num2], items[j]))
                    {
                        labels[j] = num;
                        queue.Enqueue(j);
                    }
                }
            }

            num++;
        }

        return (from label in Enumerable.Range(0, num)
                select items.Where((_, k) => labels[k] == label).ToList()).ToList();
    }

    private static bool AreSideBySide(Rect first, Rect second)
    {
        // Needs vertical overlap of at least half the shorter height and horizontal overlap under
        // 20% of the narrower width; the 0.1 floor keeps degenerate rects from dividing by zero.
        double minHeight = Math.Max(Math.Min(first.Height, second.Height), 0.1);
        double minWidth = Math.Max(Math.Min(first.Width, second.Width), 0.1);
        return first.VerticalOverlap(second) / minHeight >= 0.5 && first.HorizontalOverlap(second) / minWidth < 0.2;
    }

    private static bool IsNear(TextGroup first, TextGroup second, double threshold)
    {
        double minWidth = Math.Max(Math.Min(first.Bounds.Width, second.Bounds.Width), 0.1);
        // The gap is negative when the boxes overlap vertically, which always passes the gap test.
        double gap = Math.Max(first.Bounds.Y, second.Bounds.Y) - Math.Min(first.Bounds.Bottom, second.Bounds.Bottom);
        double height = Math.Max(Math.Max(MaxWordHeight(first), MaxWordHeight(second)), 1.0);
        if (gap <= threshold * height)
        {
            // Near groups must also overlap horizontally by at least 30% of the narrower width, so
            // they stack rather than sit apart.
            return first.Bounds.HorizontalOverlap(second.Bounds) / minWidth >= 0.3;
        }

        return false;
    }

    private static double MaxWordHeight(TextGroup group)
    {
        return group.Lines.SelectMany(l => l.Items).Max(w => w.Score);
    }

    private static int CountColumns(List<TextLine> lines, double tolerance)
    {
        List<(double, int)> list = [];
        for (int i = 0; i < lines.Count; i++)
        {
            List<SearchHit> words = lines[i].Items;
            for (int j = 1; j < words.Count; j++)
            {
                if (words[j].Area.X - words[j - 1].Area.Right > 0.8 * tolerance)
                {
                    list.Add((words[j].Area.X, i));
                }
            }
        }

        if (list.Count == 0)
        {
            return 0;
        }

        list.Sort((first, second) => first.Item1.CompareTo(second.Item1));
        int num = 0;
        double value = list[0].Item1;
        HashSet<int> hashSet = [list[0].Item2];
        for (int k = 1; k < list.Count; k++)
        {
            if (list[k].Item1 - value > 0.6 * tolerance)
            {
                if (hashSet.Count >= 3)
                {
                    num++;
                }

                hashSet.Clear();
            }

            hashSet.Add(list[k].Item2);
            value = list[k].Item1;
        }

        if (hashSet.Count >= 3)
        {
            num++;
        }

        return num;
    }

    /// <summary>
    /// True once any neighbouring pair of items is separated by more than one tolerance.
    /// </summary>
    private static bool HasInternalGap(TextLine line, double tolerance)
    {
        for (int i = 1; i < line.Items.Count; i++)
        {
            if (line.Items[i].Area.X - line.Items[i - 1].Area.Right > tolerance)
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsValueToken(string text)
    {
        // Empty strings and single digits are rejected before the patterns are tried.
        if (text.Length == 0 || (text.Length < 2 && char.IsDigit(text[0])))
        {
            return false;
        }

        return AmountPattern().IsMatch(text) || DatePattern().IsMatch(text);
    }

    private static string ToDigitPattern(string text)
    {
        // E.g. "INV-042" becomes "aaa-ddd".
        return new string(text.Select((char ch) => char.IsDigit(ch) ? 'd' : (!char.IsLetter(ch)) ? ch : 'a').ToArray());
    }

    /// <summary>
    /// Intersection area over the smaller box's area, so a box wholly inside a larger one scores
    /// 1.0. Disjoint boxes and zero-area boxes score 0.
    /// </summary>
    private static double OverlapRatio(Rect first, Rect second)
    {
        double num = Math.Min(first.Right, second.Right) - Math.Max(first.X, second.X);
        double num2 = Math.Min(first.Bottom, second.Bottom) - Math.Max(first.Y, second.Y);
        if (num <= 0.0 || num2 <= 0.0)
        {
            return 0.0;
        }

        double num3 = Math.Min(first.Width * first.Height, second.Width * second.Height);
        if (!(num3 <= 0.0))
        {
            return num * num2 / num3;
        }

        return 0.0;
    }

    /// <summary>
    /// Gives the first merged row's text, cut to 60 characters plus "..." when longer.
    /// </summary>
    private static string Truncate(TextLine line)
    {
        string text = line.JoinedText();
        if (text.Length <= 60)
        {
            return text;
        }

        return string.Concat(text.AsSpan(0, 60), "...");
    }

    /// <summary>
    /// Score, decoded label, feature breakdown from ComputeLayoutSignature, union bounds and sample
    /// text of one proposed table.
    /// </summary>
    public sealed record TableCandidate(double Score, string Label, string Category, Rect Bounds, string Sample);

    private sealed record TextGroup(ElementBase Element, List<TextLine> Lines)
    {
        /// <summary>
        /// Bounds come from the source element, not from its lines.
        /// </summary>
        public Rect Bounds => Element.Bounds2;
    }
}
