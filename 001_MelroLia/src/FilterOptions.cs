/*
 * Holds three plain text-matching settings: a comparison operator, a flag for whether leading and
 * trailing spaces count, and a whole-word flag, each kept in a backing field with no checks on
 * assignment.
 */
namespace MelroLia
{
    /// <summary>
    /// Represents the FilterOptions class.
    /// </summary>
    public class FilterOptions
    {
        #region Fields
        private Filter.ComparisonOperators _compareOperator;
        private bool _evaluateLeadingAndTrailingSpaces;
        private bool _searchWholeWord;
        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every setting at its default: the operator's zero value and both flags false.
        /// </summary>
        public FilterOptions()
        {
        }
        #endregion

        public Filter.ComparisonOperators ComparisonOperator
        {
            get { return _compareOperator; }
            set { _compareOperator = value; }
        }
        public bool EvaluateLeadingAndTrailingSpaces
        {
            get { return _evaluateLeadingAndTrailingSpaces; }
            set { _evaluateLeadingAndTrailingSpaces = value; }
        }
        public bool SearchWholeWord
        {
            get { return _searchWholeWord; }
            set { _searchWholeWord = value; }
        }
    }
}
