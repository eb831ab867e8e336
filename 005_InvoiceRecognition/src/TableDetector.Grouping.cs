/*
 * Splits table candidates into connected components by breadth-first search. Each method labels
 * items in an index array that starts at -1 for unvisited. It spreads a new label from every
 * still-unvisited item through a pairwise test, then builds one result per label. GroupConnected
 * links pairs of column groups that CanMerge accepts. GroupLinked links baselines only to columns,
 * and columns only to baselines, then drops components that fail HasEnoughBoth.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class TableDetector
{
    /// <summary>
    /// Fasst Spaltengruppen, die miteinander verbunden sind, per Breitensuche zu Clustern zusammen.
    /// </summary>
    private List<(List<Baseline>, List<Column>)> GroupConnected(List<(List<Baseline>, List<Column>)> groups) {
        var context = new ClusterContext();
        context.Detector = this;
        // Zero or one group has nothing to merge with, so the input is returned unchanged and the
        // context fields below are never set.
        if (groups.Count < 2) {
            return groups;
        }
        context.tolerance = _settings.GetRatio64();
        // ColumnGroups keeps the input order, so indexes[i] labels groups[i].
        context.ColumnGroups = groups.Select(context.ComputeBounds).ToList();
        context.indexes = new int[context.ColumnGroups.Count];
        Array.Fill(context.indexes, -1);

        int clusterCount = 0;
        for (int start = 0; start < context.ColumnGroups.Count; start++) {
            if (context.indexes[start] != -1) {
                continue;
            }
            context.indexes[start] = clusterCount;
            var pending = new Queue<int>();
            pending.Enqueue(start);
            while (pending.Count > 0) {
                int current = pending.Dequeue();
                // Every dequeued group is tested against every unlabelled group, so merging is
                // transitive. If A merges with B and B with C, all three share a label even when A
                // and C would not merge, and the scan is quadratic in the group count.
                for (int other = 0; other < context.ColumnGroups.Count; other++) {
                    if (context.indexes[other] == -1 && context.CanMerge(context.ColumnGroups[current], context.ColumnGroups[other])) {
                        context.indexes[other] = clusterCount;
                        pending.Enqueue(other);
                    }
                }
            }
            // Labels are dense, from 0 to clusterCount-1, matching the range passed to
            // GetPageColumns.
            clusterCount++;
        }
        return Enumerable.Range(0, clusterCount).Select(context.GetPageColumns).ToList();
    }

    /// <summary>
    /// Verknüpft Grundlinien mit den Spalten, in denen sie liegen, und liefert die zusammenhängenden Gruppen.
    /// </summary>
    private List<(List<Baseline>, List<Column>)> GroupLinked(List<Baseline> left, List<Column> right) {
        var selector = new CellSelector();
        selector.Boxes = left;
        selector.Points = right;
        selector.Tolerance = _settings.GetRatio64();

        // Baselines take indices 0 to Boxes.Count-1 and columns follow. For example, with 3
        // baselines and 2 columns, index 4 is column 1 (4 - 3).
        int total = selector.Boxes.Count + selector.Points.Count;
        selector.Indices = new int[total];
        Array.Fill(selector.Indices, -1);

        int groupCount = 0;
        for (int start = 0; start < total; start++) {
            if (selector.Indices[start] != -1) {
                continue;
            }
            selector.Indices[start] = groupCount;
            var pending = new Queue<int>();
            pending.Enqueue(start);
            while (pending.Count > 0) {
                int current = pending.Dequeue();
                for (int other = 0; other < total; other++) {
                    if (selector.Indices[other] != -1) {
                        continue;
                    }
                    bool currentIsBox = current < selector.Boxes.Count;
                    bool otherIsBox = other < selector.Boxes.Count;
                    bool linked;
                    // Two baselines or two columns are never linked directly. They join one group
                    // only through an item of the other kind.
                    if (currentIsBox == otherIsBox) {
                        linked = false;
                    } else if (currentIsBox) {
                        // Both branches pass the baseline first and the column second, whichever
                        // of them was dequeued.
                        linked = selector.IsPointInsideBox(selector.Boxes[current], selector.Points[other - selector.Boxes.Count]);
                    } else {
                        linked = selector.IsPointInsideBox(selector.Boxes[other], selector.Points[current - selector.Boxes.Count]);
                    }
                    if (linked) {
                        selector.Indices[other] = groupCount;
                        pending.Enqueue(other);
                    }
                }
            }
            groupCount++;
        }
        // Groups are built in label order, and those rejected by HasEnoughBoth are dropped, so
        // fewer than groupCount entries may remain.
        return Enumerable.Range(0, groupCount)
            .Select(selector.SelectGroup)
            .Where(DelegateCache.Instance.HasEnoughBoth)
            .ToList();
    }
}
