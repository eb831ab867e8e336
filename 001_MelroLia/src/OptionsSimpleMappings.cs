namespace MelroLia
{
  /// <summary>
  /// All variables that are exposed by the Simple Mappings options tab
  /// </summary>
  public class OptionsSimpleMappings
  {
    /// <summary>
    /// Starts as an empty list, so callers can add items without a null check.
    /// </summary>
    public List<SimpleMapping> Items { get; set; } = new List<SimpleMapping>();
  }
}
