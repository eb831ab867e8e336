/*
 * Turns payment-terms free text into cash-discount stages and a net term. Parse first applies the
 * same keyword check that Mentions exposes, then splits the text into trimmed segments, and
 * ParseSegment reads each one into rates and targets (day counts or dates). A first pass builds
 * stages from the discount segments; a lone rate is paired with a neighbouring segment that holds
 * only a day count, and every segment consumed this way is marked Used. A second pass takes the
 * net term from the remaining segments that have no rate. Any numbers that cannot be placed set
 * Unparsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace InvoiceCore;

/// <summary>
/// Parses cash-discount terms out of payment-terms free text.
/// </summary>
public static class CashDiscountTerms
{
    /// <summary>
    /// Splits the text into segments; the decimal-culture fields below (NumberCulture) and these
    /// patterns are shared by every Parse call.
    /// </summary>
    static readonly Regex SegmentSeparator = new(dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001285343), RegexOptions.Compiled);
    static readonly Regex RatePattern = new(dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001285151), RegexOptions.IgnoreCase | RegexOptions.Compiled);
    static readonly Regex DaysPattern = new(dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001285190), RegexOptions.IgnoreCase | RegexOptions.Compiled);
    static readonly Regex DatePattern = new(dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001285613), RegexOptions.Compiled);
    static readonly Regex NetPattern = new(dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001285586), RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Culture used only to parse rate numbers after the dot in a rate has been replaced with a
    /// comma.
    /// </summary>
    static readonly CultureInfo NumberCulture = CultureInfo.GetCultureInfo(dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001285460));

    /// <summary>
    /// Cheap pre-check so the segment / date parsing only runs when the text
    /// actually mentions a discount.
    /// </summary>
    public static bool Mentions(string? text)
        => text != null && text.Contains(dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001286002), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Splits the payment terms into segments and maps them onto discount stages
    /// (days and percentage) and the net term (days or date).
    /// </summary>
    /// <param name="text">Payment-terms free text.</param>
    /// <param name="invoiceDate">Date of issue; needed to turn a stated date into a number of days and to complete dates without a year.</param>
    public static Result Parse(string? text, DateTime? invoiceDate)
    {
        var stages = new List<CashDiscount>();

        if (!Mentions(text))
        {
            // Without the keyword, no net term is extracted either: the result carries no stages
            // and no net days or date.
            return new Result(stages, NetDays: null, NetDate: null, MentionsCashDiscount: false, Unparsed: false);
        }

        var segments = SegmentSeparator
            .Split(Regex.Replace(text!, dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001284776), dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001284798)))
            .Select(part => part.Trim())
            .Where(part => part.Length > 0)
            .Select(ParseSegment)
            .ToList();

        var unparsed = false;

        // Only segments that mention the discount but not the net term can yield stages.
        foreach (var segment in segments.Where(candidate => candidate.MentionsDiscount && !candidate.MentionsNet))
        {
            // A segment naming both a rate and a day count fully describes one
            // stage.
            if (segment.Rates.Count == 1 && segment.Targets.Count == 1)
            {
                // The segment is marked used even when TryAddStage rejects the stage; a rejection
                // only sets unparsed.
                unparsed |= !TryAddStage(segment.Rates[0], segment.Targets[0], segment.Text);
                segment.Used = true;

                continue;
            }

            // A lone rate takes its day count from an unused neighbouring
            // segment that holds nothing but a single day count.
            if (segment.Rates.Count == 1 && segment.Targets.Count == 0)
            {
                var index = segments.IndexOf(segment);
                // The previous segment is checked before the next one, so if both qualify the
                // previous one is paired.
                var next = new[] { index - 1, index + 1 }
                    .Where(position => position >= 0 && position < segments.Count)
                    .Select(position => segments[position])
                    .FirstOrDefault(neighbour => !neighbour.Used && !neighbour.MentionsDiscount && !neighbour.MentionsNet && neighbour.Rates.Count == 0 && neighbour.Targets.Count == 1);

                if (next != null)
                {
                    unparsed |= !TryAddStage(
                        segment.Rates[0],
                        next.Targets[0],
                        index < segments.IndexOf(next)
                            ? segment.Text + dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001284790) + next.Text
                            : next.Text + dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001284790) + segment.Text
                    );

                    segment.Used = next.Used = true;
                    continue;
                }
            }

            // Reached when no stage could be formed, for example with two rates, or one rate and
            // several targets, or a lone rate with no suitable neighbour.
            if (segment.Rates.Count > 0 || segment.Targets.Count > 0)
            {
                unparsed = true;
            }
        }

        int? maxDays = null;
        DateTime? netDate = null;

        // Net candidates are unused segments without rates that either mention the net term or do
        // not mention the discount; from these, the largest day count and the latest date win
        // independently.
        foreach (var segment in segments.Where(candidate => !candidate.Used && candidate.Rates.Count == 0 && (candidate.MentionsNet || !candidate.MentionsDiscount)))
        {
            foreach (var target in segment.Targets.Where(candidate => !candidate.Ignored))
            {
                if (target.Days is int days && (maxDays == null || days > maxDays))
                {
                    maxDays = days;
                }

                if (target.Date is DateTime date && (netDate == null || date > netDate))
                {
                    netDate = date;
                }
            }
        }

        return new Result(stages, maxDays, netDate, MentionsCashDiscount: true, unparsed);

        // Accepts a stage only for a rate strictly between 0 and 100 and a resolved day count from
        // 1 to 365.
        bool TryAddStage(decimal rate, (int? Days, DateTime? Date, bool Ignored) target, string stageText)
        {
            if (target.Ignored || rate <= 0 || rate >= 100)
            {
                return false;
            }

            // A date target becomes days counted from the invoice date; a date 14 days after the
            // invoice gives 14. Without an invoice date, a date target cannot resolve and the
            // stage is rejected.
            var days = target.Days ?? ((target.Date != null && invoiceDate != null) ? (int)(target.Date.Value.Date - invoiceDate.Value.Date).TotalDays : (int?)null);

            if (days is not (> 0 and <= 365))
            {
                return false;
            }

            stages.Add(new CashDiscount(days.Value, rate, stageText));
            return true;
        }

        Segment ParseSegment(string part)
        {
            var segment = new Segment
            {
                Text = part,
                MentionsDiscount = part.Contains(dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001286002), StringComparison.OrdinalIgnoreCase),
                MentionsNet = NetPattern.IsMatch(part)
            };

            foreach (Match match in RatePattern.Matches(part))
            {
                // Replacing the dot means both a dot and a comma reach the culture-aware parser as
                // the same decimal character.
                if (decimal.TryParse(match.Groups[1].Value.Replace('.', ','), NumberStyles.Number, NumberCulture, out var rate))
                {
                    segment.Rates.Add(rate);
                }
            }

            foreach (Match match in DaysPattern.Matches(part))
            {
                segment.Targets.Add((
                    int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture),
                    (DateTime?)null,
                    match.Groups[2].Success && !match.Groups[2].Value.StartsWith(dje_zWCAGHSDKQK3H576PRX8KUGL8UKL87QKRCW_ejd.dje_zBQPEGLX8_ejd(2001285953), StringComparison.OrdinalIgnoreCase)
                ));
            }

            foreach (Match match in DatePattern.Matches(part))
            {
                var day = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                var month = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);

                // Rejects impossible values before DaysInMonth, which throws on a month outside 1
                // to 12.
                if (day < 1 || day > 31 || month < 1 || month > 12)
                {
                    continue;
                }

                var year = match.Groups[3].Success
                    ? int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture)
                    : invoiceDate?.Year ?? 0;

                // Year 0 means no year was written and no invoice date is known; the date is
                // skipped because DaysInMonth would throw for year 0.
                if (year == 0)
                {
                    continue;
                }

                // Two-digit years are read as years in the 2000s.
                if (year < 100)
                {
                    year += 2000;
                }

                // Skips days beyond the month's length, such as 31 in a 30-day month, which the
                // DateTime constructor would reject.
                if (day > DateTime.DaysInMonth(year, month))
                {
                    continue;
                }

                var date = new DateTime(year, month, day);

                // A date given without a year that falls before the invoice is moved to the next
                // year; with a November invoice and a January date, the following January is used.
                if (!match.Groups[3].Success && invoiceDate != null && date < invoiceDate.Value.Date)
                {
                    date = date.AddYears(1);
                }

                segment.Targets.Add(((int?)null, date, false));
            }

            return segment;
        }
    }

    /// <summary>
    /// Parsed view of one segment; Used is set during the stage pass so that a segment is not
    /// consumed twice, and the net pass skips it.
    /// </summary>
    sealed class Segment
    {
        public bool MentionsDiscount, MentionsNet, Used;
        public string Text = string.Empty;
        public List<decimal> Rates = new();
        public List<(int? Days, DateTime? Date, bool Ignored)> Targets = new();
    }

    /// <summary>
    /// Stages keep the order in which they were accepted; Unparsed is true when any rate or target
    /// could not be mapped.
    /// </summary>
    public sealed record Result(
        List<CashDiscount> Stages,
        int? NetDays,
        DateTime? NetDate,
        bool MentionsCashDiscount,
        bool Unparsed
    );
}
