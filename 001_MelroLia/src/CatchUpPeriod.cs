using System;
using System.Collections.Generic;

namespace MelroLia;

public static class CatchUpPeriod
{
    /// <summary>
    /// Future presets are offered only for DueDate, and Custom is always appended last, so a UI can
    /// treat the final entry as the custom choice.
    /// </summary>
    public static IReadOnlyList<CatchUpPeriodPreset> GetPresets(CatchUpSettings.DateTypes dateType)
    {
        // Reihenfolge ist UI-Reihenfolge; „Custom" ist immer das letzte Element.
        var list = new List<CatchUpPeriodPreset>
        {
            CatchUpPeriodPreset.Today,
            CatchUpPeriodPreset.Yesterday,
            CatchUpPeriodPreset.Last7Days,
            CatchUpPeriodPreset.ThisWeek,
            CatchUpPeriodPreset.LastWeek,
            CatchUpPeriodPreset.Last30Days,
            CatchUpPeriodPreset.ThisMonth,
            CatchUpPeriodPreset.LastMonth
        };

        if (dateType == CatchUpSettings.DateTypes.DueDate)
        {
            // Zukunfts-Präsets gibt es nur bei Fälligkeit (InvoiceDueDate).
            list.Add(CatchUpPeriodPreset.Next7Days);
            list.Add(CatchUpPeriodPreset.Next30Days);
            list.Add(CatchUpPeriodPreset.NextMonth);
        }

        list.Add(CatchUpPeriodPreset.Custom);
        return list;
    }

    /// <summary>
    /// Must name exactly the three presets that GetPresets adds only for DueDate.
    /// </summary>
    public static bool IsFuturePreset(CatchUpPeriodPreset preset)
        => preset is CatchUpPeriodPreset.Next7Days or CatchUpPeriodPreset.Next30Days or CatchUpPeriodPreset.NextMonth;

    /// <summary>
    /// Berechnet den von-bis-Bereich eines Präsets relativ zu <paramref name="today"/>.
    /// Bei <see cref="CatchUpPeriodPreset.Custom"/> wird die heutige Spanne als Fallback
    /// zurückgegeben — der Aufrufer soll dann den gespeicherten <c>DateFrom/DateTo</c>
    /// verwenden, nicht diesen Wert.
    /// </summary>
    public static (DateTime From, DateTime To) GetRange(CatchUpPeriodPreset preset, DateTime today, DayOfWeek firstDayOfWeek)
    {
        // Time of day is dropped. Every range is an inclusive pair of dates, so To is the last day
        // itself and not an exclusive bound.
        DateTime todayDate = today.Date;
        DateTime monthStart = new DateTime(todayDate.Year, todayDate.Month, 1);
        switch (preset)
        {
            case CatchUpPeriodPreset.Yesterday:
                {
                    DateTime day = todayDate.AddDays(-1);
                    return (day, day);
                }
            case CatchUpPeriodPreset.Last7Days:
                // -6 yields seven days including today. For example, today on the 10th gives the
                // 4th to the 10th.
                return (todayDate.AddDays(-6), todayDate);
            case CatchUpPeriodPreset.ThisWeek:
                {
                    DateTime start = StartOfWeek(todayDate, firstDayOfWeek);
                    return (start, start.AddDays(6));
                }
            case CatchUpPeriodPreset.LastWeek:
                {
                    DateTime startCurrent = StartOfWeek(todayDate, firstDayOfWeek);
                    DateTime startLast = startCurrent.AddDays(-7);
                    return (startLast, startLast.AddDays(6));
                }
            case CatchUpPeriodPreset.Last30Days:
                // -29 yields 30 days including today.
                return (todayDate.AddDays(-29), todayDate);
            case CatchUpPeriodPreset.ThisMonth:
                {
                    DateTime nextMonthStart = monthStart.AddMonths(1);
                    // The day before next month's first day is this month's last day. For example,
                    // with today in February 2024, March 1 minus one day gives Feb 29.
                    return (monthStart, nextMonthStart.AddDays(-1));
                }
            case CatchUpPeriodPreset.LastMonth:
                {
                    DateTime last = monthStart.AddMonths(-1);
                    // AddMonths on day 1 never clamps, so this always lands on the first day of
                    // the previous month.
                    return (last, monthStart.AddDays(-1));
                }
            case CatchUpPeriodPreset.Next7Days:
                return (todayDate, todayDate.AddDays(6));
            case CatchUpPeriodPreset.Next30Days:
                return (todayDate, todayDate.AddDays(29));
            case CatchUpPeriodPreset.NextMonth:
                {
                    DateTime nextMonthStart = monthStart.AddMonths(1);
                    DateTime month2Start = monthStart.AddMonths(2);
                    return (nextMonthStart, month2Start.AddDays(-1));
                }
            default:
                // Covers Today and Custom. Custom gets today only as a placeholder.
                return (todayDate, todayDate);
        }
    }

    /// <summary>
    /// Liefert den ersten Tag der Woche, in der <paramref name="day"/> liegt — ausgehend
    /// vom gewünschten <paramref name="firstDayOfWeek"/>. Damit DE- (Montag) und US-Nutzer
    /// beide das jeweils passende Wochenraster angezeigt bekommen.
    /// </summary>
    public static DateTime StartOfWeek(DateTime day, DayOfWeek firstDayOfWeek)
    {
        // Adding 7 keeps the result in 0..6, because C# % keeps the sign of a negative left
        // operand. For example, Sunday (0) with a Monday (1) week start gives (0-1+7)%7 = 6 days
        // back.
        int diff = ((int)day.DayOfWeek - (int)firstDayOfWeek + 7) % 7;
        return day.Date.AddDays(-diff);
    }
}
