internal sealed partial class TableDetector
{
    /// <summary>
    /// Positional record: instances are immutable and equal when X, Y and Z all match.
    /// </summary>
    private sealed record Baseline(double X, double Y, double Z);
}
