namespace MelroLia;

/// <summary>
/// Cancellation/stale-work generation for the in-process processing loop. A new generation is issued when a run
/// starts, so an async continuation still draining from the previous run can notice it is no longer current and
/// stop instead of writing into the new run.
/// </summary>
public static class ProcessingGeneration
{
    private static int generation;

    public static int Current
    {
        get
        {
            return Volatile.Read(in generation);
        }
    }

    /// <summary>
    /// Returns the new generation; a caller whose saved value differs from Current belongs to an
    /// older run.
    /// </summary>
    public static int BeginNew()
    {
        return Interlocked.Increment(ref generation);
    }
}
