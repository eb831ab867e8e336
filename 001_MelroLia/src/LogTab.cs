namespace MelroLia
{
    /// <summary>
    /// Pure decision logic for the viewer's "auto-select when the search has exactly one hit"
    /// feature. Kept free of UI/state dependencies so it can be unit-tested in isolation.
    /// </summary>
    public static class LogTabAutoSelect
    {
        /// <summary>
        /// Returns the index of the tab that should be auto-selected, or <c>null</c> if no
        /// auto-selection should happen.
        ///
        /// Auto-selection only happens while a search is active AND exactly one tab has hits.
        /// </summary>
        public static int? PickSingleHitTab(bool searching, params int[] tabHitCounts)
        {
            // A null array, whether passed explicitly or not, and an empty array both yield null.
            if (!searching || tabHitCounts == null)
            {
                return null;
            }

            // -1 means no tab with hits found yet. For example {0, 3, 0} gives 1, {2, 0, 5} gives
            // null.
            int soleHitIndex = -1;
            for (int i = 0; i < tabHitCounts.Length; i++)
            {
                // Zero and negative counts both count as no hits.
                if (tabHitCounts[i] > 0)
                {
                    if (soleHitIndex >= 0)
                    {
                        // More than one tab has hits - no auto-selection.
                        return null;
                    }
                    soleHitIndex = i;
                }
            }

            return soleHitIndex >= 0 ? (int?)soleHitIndex : null;
        }
    }
}
