/// <summary>
/// Axis-aligned rectangle with X/Y/Width/Height + Right/Bottom accessors.
/// </summary>
internal readonly record struct Quad(double X, double Y, double Width, double Height)
{
    /// <summary>
    /// Right is computed on each read as X + Width, so X 10 and Width 5 give 15.
    /// </summary>
    public double Right => X + Width;

    public double Bottom => Y + Height;

    public double GetX() => X;

    public double GetY() => Y;

    public double GetWidth() => Width;

    public double GetHeight() => Height;

    public double GetRight() => Right;

    public double GetBottom() => Bottom;

    /// <summary>
    /// GetMaxX and GetMaxY return the same values as GetRight and GetBottom.
    /// </summary>
    public double GetMaxX() => Right;

    public double GetMaxY() => Bottom;
}
