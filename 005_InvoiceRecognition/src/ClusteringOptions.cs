/// <summary>
/// Holds five mutable tuning values, four doubles and one integer count, each starting at the
/// default given here and read or replaced through its own get and set pair. The setters store
/// whatever they are passed, with no range checks.
/// </summary>
internal sealed class ClusteringOptions
{
    private double gapTolerance = 6;
    private double overlapLimit = 0.5;
    private double minimumSize = 25;
    private double coverageRatio = 0.8;
    /// <summary>
    /// This is the only integer setting; the other four are doubles.
    /// </summary>
    private int minimumCount = 2;

    public double GetGapTolerance() => gapTolerance;
    public void SetGapTolerance(double value) => gapTolerance = value;

    public double GetOverlapLimit() => overlapLimit;
    public void SetOverlapLimit(double value) => overlapLimit = value;

    public double GetMinimumSize() => minimumSize;
    public void SetMinimumSize(double value) => minimumSize = value;

    public double GetCoverageRatio() => coverageRatio;
    public void SetCoverageRatio(double value) => coverageRatio = value;

    public int GetMinimumCount() => minimumCount;
    public void SetMinimumCount(int value) => minimumCount = value;
}
