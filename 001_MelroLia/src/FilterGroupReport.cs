using System.Collections.Generic;

namespace MelroLia
{
    /// <summary>
    /// Describes one OR group as evaluated by <see cref="FilterEvaluator.Explain"/>.
    /// </summary>
    public sealed class FilterGroupReport
    {
        #region Fields
        /// <summary>
        /// Both lists are exposed as-is for the caller to fill; nothing here checks that Failed
        /// entries also appear in Criteria.
        /// </summary>
        private readonly List<FilterCriteria> _criteria = new List<FilterCriteria>();
        /// <summary>
        /// Matched reads only this list, so a group with nothing recorded here counts as matched,
        /// even when Criteria is empty.
        /// </summary>
        private readonly List<FilterCriteria> _failed = new List<FilterCriteria>();
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the 1-based group index.
        /// </summary>
        /// <value>The group number.</value>
        public int Index { get; set; }

        /// <summary>
        /// Gets the criteria in this group.
        /// </summary>
        /// <value>The evaluated criteria.</value>
        public List<FilterCriteria> Criteria => _criteria;

        /// <summary>
        /// Gets the criteria in this group that did not match the file.
        /// </summary>
        /// <value>The failed criteria.</value>
        public List<FilterCriteria> Failed => _failed;

        /// <summary>
        /// Gets a value indicating whether every criterion in this group matched.
        /// </summary>
        /// <value><c>true</c> when <see cref="Failed"/> is empty.</value>
        public bool Matched => _failed.Count == 0;
        #endregion
    }
}
