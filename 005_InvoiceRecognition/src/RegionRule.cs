namespace InvoiceRecognition;

/// <summary>A directive with a region in PDF page space.</summary>
public sealed class RegionRule
{/// <summary>The page the region lies on.</summary>
  /// <summary>
  /// Contains does not compare Page.
  /// </summary>
  public int Page {get; set;}/// <summary>The region's left edge, in PDF page space.</summary>
  public double X {get; set;}/// <summary>The region's bottom edge, in PDF page space.</summary>
  public double Y {get; set;}/// <summary>The region's width.</summary>
  /// <summary>
  /// A negative Width or Height makes Contains false for every point, as the upper bound then lies
  /// below X or Y.
  /// </summary>
  public double Width {get; set;}/// <summary>The region's height.</summary>
  public double Height {get; set;}/// <summary>The pattern of the directive's value.</summary>
  public string? Regex {get; set;}/// <summary>Whether a point lies inside this region's box, edges included.</summary>
  /// <param name="x">The point's horizontal position, in PDF page space.</param>
  /// <param name="y">The point's vertical position, in PDF page space.</param>
  public bool Contains(double x, double y)=>x >= X && x <= X + Width && y >= Y && y <= Y + Height;
}
