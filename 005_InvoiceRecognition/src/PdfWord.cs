using PdfParserLibrary.DocumentModel;

namespace InvoiceRecognition;

/// <summary>
/// A positioned word of a PDF page.
/// </summary>
public sealed class PdfWord
{/// <summary>The text of the word.</summary>
  public required string Text {get; init;}/// <summary>The word's bounding rectangle in PDF page space.</summary>
  public required Rect Box {get; init;}/// <summary>The page the word lies on.</summary>
  public required int Page {get; init;}/// <summary>The font size of the word.</summary>
  public required double FontSize {get; init;}/// <summary>The horizontal center of the word's box, in PDF page space.</summary>
  /// <summary>
  /// With Box.X 100 and Width 40, CenterX is 120; CenterY adds half the height to Box.Y the same
  /// way.
  /// </summary>
  public double CenterX => Box.X + Box.Width / 2;
  /// <summary>The vertical center of the word's box, in PDF page space.</summary>
  public double CenterY => Box.Y + Box.Height / 2;
}
