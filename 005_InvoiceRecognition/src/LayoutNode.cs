/// <summary>
/// Holds layout data for one page region: its page, vertical bounds, size, counts, two rotations
/// and an element list, with the counts and rotations read and written through paired get and set
/// methods.
/// </summary>
internal sealed class LayoutNode
{
  public required int Page { get; init; }
  public required double Top { get; init; }
  public required double Bottom { get; init; }
  private int _rowCount;
  private int _columnCount;
  /// <summary>
  /// Starts at 1, while the other counts start at 0.
  /// </summary>
  private int _snapEdgeCount = 1;
  private int _pageRotation;
  private int _contentRotation;
  /// <summary>
  /// Every element accessor below returns this one list itself, so an addition or removal made
  /// through any of them shows in all.
  /// </summary>
  private readonly List<ElementBase> _words = [];

  public int PageNumber => Page;

  public int ColumnIndex { get; set; }

  public int LineNumber { get; set; }

  public double Width { get; init; }

  public double Height { get; init; }

  public int GetRowCount() => _rowCount;

  public void SetRowCount(int value) => _rowCount = value;

  public int GetColumnCount() => _columnCount;

  public void SetColumnCount(int value) => _columnCount = value;

  public int GetSnapEdgeCount() => _snapEdgeCount;

  public void SetSnapEdgeCount(int value) => _snapEdgeCount = value;

  public int GetPageRotation() => _pageRotation;

  public void SetPageRotation(int value) => _pageRotation = value;

  /// <summary>Rotation of the text on the page in degrees.</summary>
  public int GetRotation() => _contentRotation;

  /// <summary>
  /// Sets the value that GetRotation returns, which is kept apart from the page rotation.
  /// </summary>
  public void SetContentRotation(int value) => _contentRotation = value;

  public List<ElementBase> GetBlocks() => _words;

  // The element list under the names its readers use.
  public List<ElementBase> GetElements() => _words;

  public List<ElementBase> GetItems() => _words;

  public List<ElementBase> GetChildren() => _words;

  public List<ElementBase> EnumerateAll() => _words;

  public List<ElementBase> Spans() => _words;
}
