using InvoiceRecognition;
using System.Linq;
using System;
using System.Collections.Generic;
using PdfParserLibrary.DocumentModel;

internal sealed partial class TableDetector
{
    /// <summary>Segments of one cluster while MergeSegments merges lines lying on one position.</summary>
    private struct ClusterState<TSeg>
    {
        public Func<TSeg, double> LeftSelector;
        public Func<TSeg, double> RightSelector;
        public Func<TSeg, double> TopSelector;
        public Func<double, double, double, TSeg> Factory;
        public double Tolerance;
        public List<TSeg> Candidates;
        public List<TSeg> Items;
    }
}

internal sealed partial class TableDetector
{
    private sealed partial class DelegateCache
    {
        internal double GetBlockLeft(SearchHit hit) => hit.Area.X;

        internal PdfParserLibrary.DocumentModel.Rect GetLineBounds(TextLine line) => line.Bounds;

        /// <summary>The x position of a vertical rule (its centre line).</summary>
        internal double ColumnCenter(Column column) => column.X;
    }
}
