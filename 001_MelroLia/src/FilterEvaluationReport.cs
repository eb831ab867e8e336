using System.Collections.Generic;

namespace MelroLia
{
    /// <summary>
    /// Describes how a filter set was evaluated by <see cref="FilterEvaluator.Explain"/>.
    /// </summary>
    public sealed class FilterEvaluationReport
    {
        #region Properties

        /// <summary>
        /// Gets or sets whether the filter set matched the evaluated file.
        /// </summary>
        /// <value><c>true</c> when at least one OR group matched.</value>
        public bool Matched { get; set; }

        /// <summary>
        /// Gets the evaluated OR groups in sequence.
        /// </summary>
        /// <value>The OR groups with their criteria and failed criteria.</value>
        public List<FilterGroupReport> Groups { get; } = new List<FilterGroupReport>();
        #endregion
    }
}
