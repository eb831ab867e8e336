/*
 * Finds a table among word regions by calling DetectTable in several ways and keeping whichever
 * result has the most pairs: the plain words, the words with an exclusion list, and the words with
 * some leading words skipped. When nothing is found, the method may instead split the words into
 * column rows, or retry with successively larger skip counts. The settings and column list passed
 * to the constructor are shared state, and Log receives diagnostic messages prefixed by LogPrefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed partial class TableDetector2
{
    private TuningSettings options;
    private ColumnList columns;
    /// <summary>
    /// Optional sink. Every call uses ?.Invoke, so leaving it null turns logging off.
    /// </summary>
    internal static Action<string> Log;
    internal static string LogPrefix;

    public TableDetector2(TuningSettings settings, ColumnList columnList)
    {
        options = settings;
        columns = columnList;
    }

    private static readonly Regex SplitPattern = new Regex(StringTable.Decode(-430486453), RegexOptions.Compiled);

    private TextBlockGroup FindSplit(List<Region> words, out bool topDetected, out List<Region> remainingWords, int skipWordsFromTop, List<Region> excludedWords)
    {
        // Defaults to the input, so every return path leaves the out value set. It is replaced
        // only by RemoveTrailingColumns or by an accepted row split.
        remainingWords = words;
        var detected = DetectTable(words, out topDetected, out var columnPositions, 0, null);
        if (detected != null)
        {
            if (excludedWords != null)
            {
                var alternative = DetectTable(words, out _, out _, 0, excludedWords);
                // Strictly more pairs is required, so on a tie the first detection is kept.
                if (alternative != null && alternative.Pairs.Count > detected.Pairs.Count)
                {
                    Log?.Invoke($"{LogPrefix}{StringTable.Decode(-430486328)}{excludedWords.Count}{StringTable.Decode(-430486306)}{detected.Lines.Count}{StringTable.Decode(-430500192)}{detected.Pairs.Count}{StringTable.Decode(-430486943)}{alternative.Lines.Count}{StringTable.Decode(-430500192)}{alternative.Pairs.Count}");
                    detected = alternative;
                }
            }

            // For example, with 20 words and skipWordsFromTop 4, the remaining 16 must reach
            // GetCount02, 8 < 20 must hold, and the first 4 words must be mostly numeric.
            if (skipWordsFromTop > 0
                && words.Count - skipWordsFromTop >= options.GetCount02()
                && skipWordsFromTop * 2 < words.Count
                && IsMostlyNumeric(words.Take(skipWordsFromTop)))
            {
                // Median word height, floored at 1. For heights 8, 10, 12, index 3/2 = 1 gives 10.
                double margin = Math.Max(words.Select(w => w.Height).OrderBy(v => v).ElementAt(words.Count / 2), 1d);
                var remainingWords2 = words.Skip(skipWordsFromTop).ToList();
                double left = remainingWords2.Min(w => w.Left);
                double right = remainingWords2.Max(w => w.Right);

                // The shifted attempt is made only when every skipped word lies inside the
                // horizontal span of the rest, widened by the margin on each side.
                if (!words.Take(skipWordsFromTop).Any(w => w.Left < left - margin || w.Right > right + margin))
                {
                    var shifted = DetectTable(words, out _, out _, skipWordsFromTop, null);
                    if (shifted != null && shifted.Pairs.Count > detected.Pairs.Count)
                    {
                        Log?.Invoke($"{LogPrefix}{StringTable.Decode(-430486290)}{skipWordsFromTop}{StringTable.Decode(-430486306)}{detected.Lines.Count}{StringTable.Decode(-430500192)}{detected.Pairs.Count}{StringTable.Decode(-430486943)}{shifted.Lines.Count}{StringTable.Decode(-430500192)}{shifted.Pairs.Count}");
                        detected = shifted;
                    }
                }
            }
            return RemoveTrailingColumns(detected, ref remainingWords);
        }

        if (topDetected && columnPositions != null)
        {
            var rows = SplitRowsIntoColumns(words, columnPositions);
            int rowsWithColumns = rows.Count(r => r.Items.Count >= 3);
            int rowsWithDigits = rows.Count(r => r.Items.Any(i => i.Text.Any(char.IsDigit)));
            // With GetMinRowCount 2, at least 4 rows need three or more items and 4 rows need a
            // digit. Column rows must also be at least a third of all rows, so 4 of 12 passes and
            // 3 of 12 fails.
            bool accepted = rowsWithColumns >= options.GetMinRowCount() * 2
                && rowsWithDigits >= options.GetMinRowCount() * 2
                && !(rowsWithColumns * 3 < rows.Count);

            Log?.Invoke($"{LogPrefix}{StringTable.Decode(-430485755)}{words.Count}{StringTable.Decode(-430486943)}{rows.Count}{StringTable.Decode(-430500486)}{rows.Sum(r => r.Items.Count)}{StringTable.Decode(-430485737)}{StringTable.Decode(-430485721)}{rowsWithColumns}{StringTable.Decode(-430485703)}{rowsWithDigits}{StringTable.Decode(-430486943)}{(accepted ? StringTable.Decode(-430485672) : StringTable.Decode(-430485684))}{StringTable.Decode(-430500446)}"
                + string.Join(StringTable.Decode(-430500446), rows.Take(3).Select(r => r.Text)));

            if (accepted)
            {
                // Even when accepted, the method returns null. The caller gets the column rows
                // only through remainingWords, with topDetected cleared.
                topDetected = false;
                remainingWords = rows;
            }
            return null;
        }

        if (topDetected)
        {
            return null;
        }

        double threshold = Math.Max(words.Select(w => w.Height).OrderBy(v => v).ElementAt(words.Count / 2), 1d);
        for (int skip = 1; skip <= options.GetCount01() && words.Count - skip >= options.GetCount02(); skip++)
        {
            var rest = words.Skip(skip).ToList();
            double bandTop = rest.Min(w => w.Top);
            double bandBottom = rest.Max(w => w.Bottom);
            // The search stops at the first skip count whose skipped words overlap the vertical
            // band of the remaining words by more than the threshold.
            if (words.Take(skip).Any(w => w.Bottom > bandTop + threshold && w.Top < bandBottom - threshold))
            {
                break;
            }

            var result = DetectTable(words, out _, out _, skip, null);
            if (result != null)
            {
                // The smallest skip that yields a table wins.
                return result;
            }
        }
        return null;
    }
}
