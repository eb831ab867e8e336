namespace MelroLia;

/// <summary>
/// A single plain text line of the filter set.
/// Indented lines are the conditions, the non indented ones the titles
/// and the closing hint that tells about deactivated conditions.
/// </summary>
public sealed class FilterPlainTextLine
{
   /// <summary>
   /// False by default, which marks a title or the closing hint.
   /// </summary>
   private bool indented;
   /// <summary>
   /// Starts empty rather than null, but the setter stores null as given.
   /// </summary>
   private string text = string.Empty;

   /// <summary>
   /// The text of the line.
   /// </summary>
   public string Text
   {
      get => text;
      set => text = value;
   }

   /// <summary>
   /// True, when the line is a condition and
   /// takes its place one level below the title line.
   /// </summary>
   public bool Indented
   {
      get => indented;
      set => indented = value;
   }
}
