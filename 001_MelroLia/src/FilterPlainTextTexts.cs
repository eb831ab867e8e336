namespace MelroLia;

/// <summary>
/// The texts that <see cref="FilterPlainText" /> uses to describe a filter set.
/// The caller fills them with the current language.
/// </summary>
public sealed class FilterPlainTextTexts
{
   /// <summary>
   /// All texts start empty, so a text the caller never sets prints as an empty line.
   /// </summary>
   private string orGroup = string.Empty;
   private string andConnector = string.Empty;
   private string noCriteria = string.Empty;
   private string deactivated = string.Empty;
   private string severalGroups = string.Empty;
   private string group = string.Empty;
   private string oneGroup = string.Empty;

   /// <summary>
   /// Shown when the filter set has no active condition at all.
   /// </summary>
   public string NoCriteria
   {
      get => noCriteria;
      set => noCriteria = value;
   }

   /// <summary>
   /// Shown as the title when the filter set has only one group.
   /// </summary>
   public string OneGroup
   {
      get => oneGroup;
      set => oneGroup = value;
   }

   /// <summary>
   /// Shown above the group titles when the filter set has several groups.
   /// </summary>
   public string SeveralGroups
   {
      get => severalGroups;
      set => severalGroups = value;
   }

   /// <summary>
   /// The title of the first OR group, {0} is the 1 based group number.
   /// </summary>
   public string Group
   {
      // Group and OrGroup pass through string.Format with one argument; a literal brace must be
      // doubled, and any placeholder above {0} throws a FormatException.
      get => group;
      set => group = value;
   }

   /// <summary>
   /// The title of the following OR groups, {0} is the 1 based group number.
   /// </summary>
   public string OrGroup
   {
      get => orGroup;
      set => orGroup = value;
   }

   /// <summary>
   /// The connector word in front of every condition after the first one.
   /// </summary>
   public string And
   {
      // BuildLines puts one space after this word before the phrase of the condition.
      get => andConnector;
      set => andConnector = value;
   }

   /// <summary>
   /// The closing hint for filter sets with at least one deactivated condition.
   /// </summary>
   public string Deactivated
   {
      get => deactivated;
      set => deactivated = value;
   }
}
