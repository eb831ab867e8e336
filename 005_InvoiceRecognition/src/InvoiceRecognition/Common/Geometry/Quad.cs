/// <summary>
/// Axis-aligned rectangle with X/Y/Width/Height + Right/Bottom accessors.
/// </summary>
internal readonly record struct Quad(double X, double Y, double Width, double Height)
{
    public double Right => X + Width;

    public double Bottom => Y + Height;
}
