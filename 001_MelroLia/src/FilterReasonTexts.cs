namespace MelroLia;

/// <summary>
/// The texts that <see cref="FilterReasonBuilder" /> uses.
/// The caller fills them with the current language.
/// </summary>
public sealed class FilterReasonTexts
{
   /// <summary>
   /// All texts start empty. Every text except Matched passes through string.Format. RowNotMet gets
   /// two arguments and the others one, so a higher placeholder throws a FormatException, and a
   /// literal brace must be doubled.
   /// </summary>
   private string moreRows = string.Empty;
   private string rowNotMet = string.Empty;
   private string matched = string.Empty;
   private string matchedGroup = string.Empty;
   private string group = string.Empty;

   /// <summary>
   /// Shown for a file that matches.
   /// </summary>
   public string Matched
   {
      // Matched is returned without formatting, so braces in it print as written.
      get => matched;
      set => matched = value;
   }

   /// <summary>
   /// Shown for a file that matches a filter set with several groups,
   /// {0} is the index of the matching group.
   /// </summary>
   public string MatchedGroup
   {
      get => matchedGroup;
      set => matchedGroup = value;
   }

   /// <summary>
   /// One failed criterion, where {0} is the 1 based row number in the editor
   /// and {1} the short phrase of the describe function.
   /// </summary>
   public string RowNotMet
   {
      get => rowNotMet;
      set => rowNotMet = value;
   }

   /// <summary>
   /// Shown when a group has more failed criteria than the tooltip lists.
   /// {0} stands for the number of the rest.
   /// </summary>
   public string MoreRows
   {
      get => moreRows;
      set => moreRows = value;
   }

   /// <summary>
   /// The title of an OR group that does not match,
   /// {0} is the group index. It is only printed when there
   /// are at least two groups at all.
   /// </summary>
   public string Group
   {
      get => group;
      set => group = value;
   }
}
