using System;

/// <summary>
/// Names a resource of a given size together with the delegate that loads its bytes.
/// </summary>
internal sealed record ResourceKey(string Name, int Size)
{
    /// <summary>
    /// Record equality includes this delegate, so the same Name and Size with another loader are
    /// unequal.
    /// </summary>
    public required Func<byte[]> Loader { get; init; }
}
