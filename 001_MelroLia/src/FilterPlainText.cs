namespace MelroLia;

/// <summary>
/// Builds the plain text version of a filter set for the filter tooltip.
/// Groups stay in the same OR and AND layout that the filter dialog shows.
/// Deactivated rows are not listed. When there are any, a single closing
/// line points them out.
/// The helper itself has no dependency on the user interface.
/// </summary>
public static class FilterPlainText
{
   /// <summary>
   /// Builds the plain text lines of a filter set.
   /// The texts come from <paramref name="texts" />, which the caller fills with the
   /// current language.
   /// <paramref name="describe" /> turns one criterion into a short phrase.
   /// </summary>
   public static List<FilterPlainTextLine> BuildLines(FilterSet filterSet,
      Func<FilterCriteria, string> describe, FilterPlainTextTexts texts)
   {
      FilterPlainTextLine AddText(string text) => new() { Text = text };

      var result = new List<FilterPlainTextLine>();
      // A null texts object yields an empty list, so no partial output is built with missing
      // titles.
      if (texts == null)
         return result;

      // A null filter set, a null criteria list and null entries all collapse into an empty list,
      // so the steps below never meet null.
      var criteria = filterSet?.Criteria?.Where(x => x != null).ToList()
                     ?? new List<FilterCriteria>();

      // Only active criteria are grouped. With Logic = Or every active criterion becomes a group
      // of its own, whatever its connector.
      var groups = GroupCriteria(criteria, filterSet?.Logic == FilterSet.LogicMode.Or);

      // Zero groups also happens when every criterion is deactivated; NoCriteria is then followed
      // by the Deactivated hint.
      if (groups.Count == 0)
         result.Add(AddText(texts.NoCriteria));
      else if (groups.Count == 1)
      {
         result.Add(AddText(texts.OneGroup));
         AddCriteria(result, groups[0], describe, texts);
      }
      else
      {
         result.Add(AddText(texts.SeveralGroups));
         for (int i = 0; i < groups.Count; i++)
         {
            // Example: three groups give the titles Group with 1, then OrGroup with 2 and OrGroup
            // with 3.
            var title = i == 0 ? texts.Group : texts.OrGroup;
            result.Add(AddText(string.Format(title, i + 1)));
            AddCriteria(result, groups[i], describe, texts);
         }
      }

      // Checks the full list rather than the groups, so deactivated rows are still pointed out
      // although they are never listed.
      if (criteria.Any(x => !x.Active))
         result.Add(AddText(texts.Deactivated));

      return result;
   }

   /// <summary>
   /// Builds the plain text of the filter set as one text block.
   /// The lines are joined with the platform line break.
   /// </summary>
   public static string Build(FilterSet filterSet,
      Func<FilterCriteria, string> describe, FilterPlainTextTexts texts)
   {
      return string.Join(Environment.NewLine,
         BuildLines(filterSet, describe, texts).Select(x =>
            (x.Indented ? "\t" : string.Empty) + x.Text));
   }

   /// <summary>
   /// Splits the active conditions into their OR groups.
   /// The connector of a condition ends the previous group
   /// and starts the next one.
   /// In Logic = Or every single condition is its own group,
   /// because each of them may stand alone.
   /// Deactivated conditions take no part in the split.
   /// </summary>
   private static List<List<FilterCriteria>> GroupCriteria(List<FilterCriteria> criteria, bool alwaysOr)
   {
      var groups = new List<List<FilterCriteria>>();
      List<FilterCriteria> current = null;

      foreach (var criterion in criteria.Where(x => x.Active))
      {
         // The first active criterion always opens a group, whatever its connector, so a leading
         // Or never produces an empty group.
         if (current == null || alwaysOr || criterion.Connector == FilterLogicConnector.Or)
         {
            current = new List<FilterCriteria>();
            groups.Add(current);
         }

         current.Add(criterion);
      }

      return groups;
   }

   /// <summary>
   /// Adds the plain text lines of the criteria of one OR group,
   /// indented, the connector in front of every row after the first one.
   /// </summary>
   private static void AddCriteria(List<FilterPlainTextLine> result, List<FilterCriteria> list,
      Func<FilterCriteria, string> describe, FilterPlainTextTexts texts)
   {
      // Without a describe function only the connector is left, for example the And text and a
      // space on every row after the first.
      for (int i = 0; i < list.Count; i++)
         result.Add(new FilterPlainTextLine()
         {
            Text = (i > 0
                       ? texts.And + " " // NON-NLS
                       : string.Empty)
                   + (describe != null ? describe(list[i]) : null),
            Indented = true
         });
   }
}
