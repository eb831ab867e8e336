/*
 * Rect is an immutable axis-aligned rectangle stored as an origin plus a size, with Right and
 * Bottom derived from them. Union builds a bounding box, and the two overlap methods measure how
 * much two rectangles share along each axis. Equality, hashing and deconstruction use only the
 * four stored values. ToString also prints the two derived edges.
 */
namespace PdfParserLibrary.DocumentModel;

public readonly struct Rect(double X, double Y, double Width, double Height) : IEquatable<Rect>
{
  public double X { get; init; } = X;
  public double Y { get; init; } = Y;
  public double Width { get; init; } = Width;
  public double Height { get; init; } = Height;

  public double Right => X + Width;
  public double Bottom => Y + Height;

  /// <summary>
  /// Takes the smaller X and Y of the two as the origin and stretches to the larger right and
  /// bottom edge, so the result encloses both; e.g. (0,0,10,5) and (5,2,10,10) give (0,0,15,12).
  /// </summary>
  public static Rect Union(Rect a, Rect b)
  {
    var minX = Math.Min(a.X, b.X);
    var minY = Math.Min(a.Y, b.Y);
    return new Rect(
      X: minX,
      Y: minY,
      Width: Math.Max(a.Right, b.Right) - minX,
      Height: Math.Max(a.Bottom, b.Bottom) - minY
      );
  }

  /// <summary>
  /// Width of the shared X span, never negative; spans 0..10 and 5..15 give 10-5=5, while disjoint
  /// or edge-touching spans give 0.
  /// </summary>
  public double HorizontalOverlap(Rect other)
  {
    return Math.Max(0, Math.Min(Right, other.Right) - Math.Max(X, other.X));
  }

  public double VerticalOverlap(Rect other)
  {
    return Math.Max(0, Math.Min(Bottom, other.Bottom) - Math.Max(Y, other.Y));
  }

  /// <summary>
  /// Produces the form "Rect { X = …, …, Bottom = … }", with members written by PrintMembers.
  /// </summary>
  public override string ToString()
  {
    var sb = new System.Text.StringBuilder("Rect");
    sb.Append(" { ");
    if (PrintMembers(sb))
    {
      sb.Append(' ');
    }
    sb.Append('}');
    return sb.ToString();
  }

  private bool PrintMembers(System.Text.StringBuilder builder)
  {
    builder.Append(nameof(X)).Append(" = ").Append(X);
    builder.Append(", ").Append(nameof(Y)).Append(" = ").Append(Y);
    builder.Append(", ").Append(nameof(Width)).Append(" = ").Append(Width);
    builder.Append(", ").Append(nameof(Height)).Append(" = ").Append(Height);
    builder.Append(", ").Append(nameof(Right)).Append(" = ").Append(Right);
    builder.Append(", ").Append(nameof(Bottom)).Append(" = ").Append(Bottom);

    return true;
  }

  public static bool operator !=(Rect left, Rect right) => !(left == right);

  public static bool operator ==(Rect left, Rect right) => left.Equals(right);

  /// <summary>
  /// Mixes the same four stored fields that Equals compares, so equal rectangles hash alike; Right
  /// and Bottom are left out because they follow from these.
  /// </summary>
  public override int GetHashCode()
  {
    var comparer = EqualityComparer<double>.Default;
    var hash = comparer.GetHashCode(X);
    hash = hash * -1521134295 + comparer.GetHashCode(Y);
    hash = hash * -1521134295 + comparer.GetHashCode(Width);
    hash = hash * -1521134295 + comparer.GetHashCode(Height);
    return hash;
  }

  public override bool Equals(object? obj) => obj is Rect other && Equals(other);

  /// <summary>
  /// Compares each stored field with the default double comparer, under which two NaN values count
  /// as equal.
  /// </summary>
  public bool Equals(Rect other)
  {
    var comparer = EqualityComparer<double>.Default;
    return comparer.Equals(X, other.X)
      && comparer.Equals(Y, other.Y)
      && comparer.Equals(Width, other.Width)
      && comparer.Equals(Height, other.Height);
  }

  public void Deconstruct(out double X, out double Y, out double Width, out double Height)
  {
    X = this.X;
    Y = this.Y;
    Width = this.Width;
    Height = this.Height;
  }
}
