namespace MelroLia;

/// <summary>
/// Builds a short reason text for why an invoice file does
/// or does not match a filter set.
/// Used as the tooltip of the file row marker in the invoice list.
/// </summary>
public static class FilterReasonBuilder
{
   /// <summary>
   /// Maximum number of failed criteria shown per OR group.
   /// </summary>
   public const int MaxFailedRowsPerGroup = 3;

   /// <summary>
   /// Builds the tooltip text.
   /// The report carries the evaluation of one invoice against the filter.
   /// Files that match get the matched text, which names the matching group
   /// when there are several groups.
   /// Otherwise every failed group lists its first failed criteria.
   /// </summary>
   public static string Build(FilterSet filterSet, FilterEvaluationReport report,
      Func<FilterCriteria, string> describe, FilterReasonTexts texts)
   {
      // 1 based row number of the criterion in the filter set,
      // or zero when it is not part of it
      int RowNumber(FilterSet filter, FilterCriteria criterion)
      {
         // IndexOf compares with Equals. A criterion missing from the list, or a null filter set
         // or list, gives row 0.
         var index = filter?.Criteria?.IndexOf(criterion) ?? -1;
         return index >= 0
            ? index + 1
            : 0;
      }

      if (report == null || texts == null)
         return string.Empty;

      // Titles "Group x:" describe their group, therefore they are only
      // printed when there are at least two groups at all
      var several = report.Groups.Count > 1;

      // A matching file never lists failed groups, even when some groups failed.
      if (report.Matched)
      {
         if (!several)
            return texts.Matched;

         // The group Index is printed as stored, while row numbers add 1. If no group is flagged
         // as matched, the plain matched text is used.
         var matchedGroup = report.Groups.FirstOrDefault(x => x.Matched);
         return matchedGroup != null
            ? string.Format(texts.MatchedGroup, matchedGroup.Index)
            : texts.Matched;
      }

      var lines = new List<string>();
      foreach (var group in report.Groups)
      {
         // In a report that does not match, groups that did match are left out.
         if (group.Matched)
            continue;

         // Several failed criteria are separated with the platform line break
         var details =
            string.Join(Environment.NewLine,
               group.Failed.Take(MaxFailedRowsPerGroup).Select(x =>
                  string.Format(texts.RowNotMet, RowNumber(filterSet, x),
                     describe?.Invoke(x) ?? string.Empty)));

         // Example: 5 failed criteria with a maximum of 3 list three rows, and MoreRows gets 2.
         if (group.Failed.Count > MaxFailedRowsPerGroup)
            details += Environment.NewLine
                       + string.Format(texts.MoreRows, group.Failed.Count - MaxFailedRowsPerGroup);

         lines.Add(several
            ? string.Format(texts.Group, group.Index) + Environment.NewLine + details
            : details);
      }

      // An empty line separates the failed groups.
      return string.Join(Environment.NewLine + Environment.NewLine, lines);
   }
}
