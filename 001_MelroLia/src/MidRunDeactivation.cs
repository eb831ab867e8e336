using System;
using System.Collections.Generic;

namespace MelroLia;

/// <summary>
/// Pure set logic of the mid-run deactivation detection. It collects the ids that were active
/// in the run-start snapshot and are no longer active now into an accumulator.
/// </summary>
public static class MidRunDeactivation
{
    /// <summary>
    /// Adds every snapshot id that is missing from <paramref name="currentActiveIds"/> to
    /// <paramref name="deactivatedAccumulator"/> and returns the ids newly added by this call.
    /// Ids already present in the accumulator are not reported again; a null
    /// <paramref name="currentActiveIds"/> counts every snapshot id as deactivated. Safe to
    /// call repeatedly during a run: the accumulator only grows.
    /// </summary>
    public static List<int> Accumulate(IReadOnlyCollection<int>? snapshotActiveIds,
                                       ISet<int>? currentActiveIds,
                                       HashSet<int>? deactivatedAccumulator)
    {
        List<int> added = new();
        // A null snapshot or accumulator returns an empty list and changes nothing.
        if (snapshotActiveIds == null || deactivatedAccumulator == null) return added;
        foreach (int id in snapshotActiveIds)
        {
            if (currentActiveIds != null && currentActiveIds.Contains(id)) continue;
            // For example, snapshot {1,2,3}, current {2} and accumulator {1} return [3] and leave
            // {1,3}.
            if (deactivatedAccumulator.Add(id)) added.Add(id);
        }
        return added;
    }
}
