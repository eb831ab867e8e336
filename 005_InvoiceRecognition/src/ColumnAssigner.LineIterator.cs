/*
 * Walks an element tree and yields its TextLine items one at a time, by the element's kind. A
 * Paragraph yields its Runs. A TextBlockGroup yields the Runs of every block in every page of its
 * Lines. A TextBlock2 yields the Runs of each of its Fragments, and any other source yields
 * nothing. The integer state records both where to resume and which list enumerators are still
 * open, so MoveNext, Dispose and the Dispose helpers must keep it consistent. Small helper classes
 * in the same partial class pick a block by index, test candidates, compare a field's Y and hold
 * two static character predicates.
 */
using InvoiceRecognition.Services.Intelligence;
#pragma warning disable
internal sealed partial class ColumnAssigner {
    private sealed class LineIterator : System.Collections.Generic.IEnumerable<TextLine>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<TextLine>, System.Collections.IEnumerator, System.IDisposable {
        /// <summary>
        /// Values: 0 means not started, 1, 2 and 3 mean a line was just yielded on the paragraph,
        /// group and fragment paths, and negative values mark which enumerators are open; -2 means
        /// idle and reusable by GetEnumerator.
        /// </summary>
        private int state;
        private TextLine current;
        private int initialThreadId;
        private ElementBase source;
        public ElementBase root;
        private System.Collections.Generic.List<TextLine>.Enumerator itemEnumerator;
        private System.Collections.Generic.List<PageContent>.Enumerator pageEnumerator;
        private System.Collections.Generic.List<TextBlock>.Enumerator blockEnumerator;
        private System.Collections.Generic.List<Fragment>.Enumerator fragmentEnumerator;
        [System.Diagnostics.DebuggerHidden]
        public LineIterator(int state) {
            this.state = state;
            this.initialThreadId = System.Environment.CurrentManagedThreadId;
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose() {
            // Releases open enumerators from innermost to outermost, each inside a finally so
            // outer ones are still disposed if an inner Dispose throws, for example state 2
            // disposes item, block, then page enumerators.
            int num = this.state;
            if (num == -3 || num == 1) {
                this.DisposeItems();
            } else if (num == -6 || num == -5 || num == -4 || num == 2) {
                try {
                    if (num != -4) {
                        try {
                            if (num == -6 || num == 2) {
                                this.DisposeBlockItems();
                            }
                        } finally {
                            this.DisposeBlocks();
                        }
                    }
                } finally {
                    this.DisposePages();
                }
            } else if (num == -8 || num == -7 || num == 3) {
                try {
                    if (num != -7) {
                        this.DisposeFragmentItems();
                    }
                } finally {
                    this.DisposeFragmentEnumerator();
                }
            }
            // Clears every enumerator field and parks the state at -2, so later MoveNext calls
            // return false until GetEnumerator restarts it.
            this.itemEnumerator = default(System.Collections.Generic.List<TextLine>.Enumerator);
            this.pageEnumerator = default(System.Collections.Generic.List<PageContent>.Enumerator);
            this.blockEnumerator = default(System.Collections.Generic.List<TextBlock>.Enumerator);
            this.fragmentEnumerator = default(System.Collections.Generic.List<Fragment>.Enumerator);
            this.state = -2;
        }
        bool System.Collections.IEnumerator.MoveNext() {
            // Set just before each return; if an exception escapes instead, the finally block
            // disposes whatever enumerators are still open.
            bool finished = false;
            try {
                int num = this.state;
                // The first call decides which of the three paths to take from the runtime type of
                // source, trying Paragraph, then TextBlockGroup, then TextBlock2.
                if (num == 0) {
                    this.state = -1;
                    Paragraph paragraph = this.source as Paragraph;
                    if (paragraph != null) {
                        this.itemEnumerator = paragraph.Runs.GetEnumerator();
                        this.state = -3;
                    } else {
                        TextBlockGroup group = this.source as TextBlockGroup;
                        if (group != null) {
                            this.pageEnumerator = group.Lines.GetEnumerator();
                            this.state = -4;
                        } else {
                            TextBlock2 fragmentedBlock = this.source as TextBlock2;
                            if (fragmentedBlock == null) {
                                finished = true;
                                return false;
                            }
                            this.fragmentEnumerator = fragmentedBlock.Fragments.GetEnumerator();
                            this.state = -7;
                        }
                    }
                } else if (num == 1) {
                    this.state = -3;
                } else if (num == 2) {
                    this.state = -6;
                } else if (num == 3) {
                    this.state = -8;
                } else {
                    // Covers finished, disposed and running states, so calling MoveNext after the
                    // end keeps returning false.
                    finished = true;
                    return false;
                }
                // Paragraph path: a single flat list, so the enumerator is released as soon as it
                // runs out.
                if (this.state == -3) {
                    if (this.itemEnumerator.MoveNext()) {
                        this.current = this.itemEnumerator.Current;
                        this.state = 1;
                        finished = true;
                        return true;
                    }
                    this.DisposeItems();
                    this.itemEnumerator = default(System.Collections.Generic.List<TextLine>.Enumerator);
                    finished = true;
                    return false;
                }
                // Fragment path: drains the current fragment's Runs, then advances to the next
                // fragment; with fragments of 2, 0 and 1 runs it yields three lines and passes
                // over the empty one after disposing its enumerator.
                if (this.state == -7 || this.state == -8) {
                    while (true) {
                        if (this.state == -8) {
                            if (this.itemEnumerator.MoveNext()) {
                                this.current = this.itemEnumerator.Current;
                                this.state = 3;
                                finished = true;
                                return true;
                            }
                            this.DisposeFragmentItems();
                            this.itemEnumerator = default(System.Collections.Generic.List<TextLine>.Enumerator);
                        }
                        if (this.fragmentEnumerator.MoveNext()) {
                            Fragment fragment = this.fragmentEnumerator.Current;
                            this.itemEnumerator = fragment.Runs.GetEnumerator();
                            this.state = -8;
                            continue;
                        }
                        this.DisposeFragmentEnumerator();
                        this.fragmentEnumerator = default(System.Collections.Generic.List<Fragment>.Enumerator);
                        finished = true;
                        return false;
                    }
                }
                // Group path, three levels deep: runs of the current block, then the next block on
                // the page, then the next page; pages with no blocks and blocks with no runs
                // contribute nothing.
                while (true) {
                    if (this.state == -6) {
                        if (this.itemEnumerator.MoveNext()) {
                            this.current = this.itemEnumerator.Current;
                            this.state = 2;
                            finished = true;
                            return true;
                        }
                        this.DisposeBlockItems();
                        this.itemEnumerator = default(System.Collections.Generic.List<TextLine>.Enumerator);
                    }
                    if (this.state == -5) {
                        if (this.blockEnumerator.MoveNext()) {
                            TextBlock textBlock = this.blockEnumerator.Current;
                            this.itemEnumerator = textBlock.Runs.GetEnumerator();
                            this.state = -6;
                            continue;
                        }
                        this.DisposeBlocks();
                        this.blockEnumerator = default(System.Collections.Generic.List<TextBlock>.Enumerator);
                    }
                    if (this.pageEnumerator.MoveNext()) {
                        PageContent page = this.pageEnumerator.Current;
                        this.blockEnumerator = page.Items.GetEnumerator();
                        this.state = -5;
                        continue;
                    }
                    this.DisposePages();
                    this.pageEnumerator = default(System.Collections.Generic.List<PageContent>.Enumerator);
                    finished = true;
                    return false;
                }
            } finally {
                if (!finished) {
                    ((System.IDisposable)this).Dispose();
                }
            }
        }
        /// <summary>
        /// Each helper sets the state to the one where only the outer enumerators stay open, so a
        /// later Dispose does not release the same enumerator twice.
        /// </summary>
        private void DisposeItems() {
            this.state = -1;
            this.itemEnumerator.Dispose();
        }
        private void DisposePages() {
            this.state = -1;
            this.pageEnumerator.Dispose();
        }
        private void DisposeBlocks() {
            this.state = -4;
            this.blockEnumerator.Dispose();
        }
        private void DisposeBlockItems() {
            this.state = -5;
            this.itemEnumerator.Dispose();
        }
        private void DisposeFragmentEnumerator() {
            this.state = -1;
            this.fragmentEnumerator.Dispose();
        }
        private void DisposeFragmentItems() {
            this.state = -7;
            this.itemEnumerator.Dispose();
        }
        TextLine System.Collections.Generic.IEnumerator<TextLine>.Current {
            [System.Diagnostics.DebuggerHidden]
            get {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset() {
            throw new System.NotSupportedException();
        }
        object System.Collections.IEnumerator.Current {
            [System.Diagnostics.DebuggerHidden]
            get {
                return this.current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        System.Collections.Generic.IEnumerator<TextLine> System.Collections.Generic.IEnumerable<TextLine>.GetEnumerator() {
            ColumnAssigner.LineIterator iterator;
            // Reuses this instance only when it is idle and on the creating thread; otherwise a
            // new instance keeps concurrent or repeated enumerations independent.
            if (this.state == -2 && this.initialThreadId == System.Environment.CurrentManagedThreadId) {
                this.state = 0;
                iterator = this;
            } else {
                iterator = new ColumnAssigner.LineIterator(0);
            }
            // The configured root is copied into source, which is what MoveNext reads.
            iterator.source = this.root;
            return iterator;
        }
        [System.Diagnostics.DebuggerHidden]
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return ((System.Collections.Generic.IEnumerable<TextLine>)this).GetEnumerator();
        }
    }
    /// <summary>
    /// Holds an index captured for picking a block from a page.
    /// </summary>
    private sealed class BlockLookup {
        public int index;
        internal TextBlock SelectBlock(PageContent page) {
            // Reads page.Items by position, so an index outside 0 to Count minus one throws
            // ArgumentOutOfRangeException.
            return page.Items[this.index];
        }
    }
    /// <summary>
    /// Holds a page container and a threshold that the candidate tests below read.
    /// </summary>
    private sealed class DetectionScope {
        public PageTextData container;
        public int minimumLength;
        public System.Func<Candidate, bool> predicate;
        internal bool HasNonBlankTextAt(Candidate candidate) {
            // True only when EndIndex is set, EndIndex is less than the container's annotation
            // count and Label has non-whitespace text; with 5 annotations, an EndIndex of 5 fails.
            return candidate.EndIndex != null && candidate.EndIndex.Value < this.container.Annotations.Count && !string.IsNullOrWhiteSpace(candidate.Label);
        }
        internal bool MeetsMinimumLength(Candidate candidate) {
            // Compares PageIndex against minimumLength inclusively: with a threshold of 2,
            // PageIndex 2 passes and 1 fails.
            return candidate.PageIndex >= this.minimumLength;
        }
    }
    private sealed class FieldMatcher {
        public FormField reference;
        internal bool IsAboveReference(ElementBase element) {
            // Strict comparison, so an element at exactly the reference's Y returns false.
            return element.Bounds2.Y > this.reference.Bounds2.Y;
        }
    }
    /// <summary>
    /// Both delegates start null, as static fields do, so each must be assigned before it is
    /// invoked.
    /// </summary>
    private static class CharCache {
        public static System.Func<char, bool> LeadingCharTest;
        public static System.Func<char, bool> TrailingCharTest;
    }
}
