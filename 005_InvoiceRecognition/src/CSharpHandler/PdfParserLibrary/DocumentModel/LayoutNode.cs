internal sealed class LayoutNode
{
  public required int Page { get; init; }
  public required double Top { get; init; }
  public required double Bottom { get; init; }
  private int _rowCount;
  private int _columnCount;
  private int _snapEdgeCount = 1;
  private readonly List<ElementBase> _words = [];

  public int GetRowCount() => _rowCount;

  public void SetRowCount(int value) => _rowCount = value;

  public int GetColumnCount() => _columnCount;

  public void SetColumnCount(int value) => _columnCount = value;

  public int GetSnapEdgeCount() => _snapEdgeCount;

  public void SetSnapEdgeCount(int value) => _snapEdgeCount = value;

  public List<ElementBase> GetBlocks() => _words;
}
