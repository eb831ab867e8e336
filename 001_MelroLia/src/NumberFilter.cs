/*
 * Stores a numeric filter's settings as mutable properties: a comparison operator and two integer
 * operands, with no checks on their values or order.
 */
namespace MelroLia
{
    public class NumberFilter
    {
        private ComparisonOperators comparisonOperator;

        private int value1;

        /// <summary>
        /// Starts at 2, while value1 starts at 0.
        /// </summary>
        private int value2 = 2;

        public NumberFilter() { }

        public ComparisonOperators Operator
        {
            get { return this.comparisonOperator; }
            set { this.comparisonOperator = value; }
        }

        public int Value1
        {
            get { return this.value1; }
            set { this.value1 = value; }
        }

        public int Value2
        {
            get { return this.value2; }
            set { this.value2 = value; }
        }

        /// <summary>
        /// None is the first member, so it is the operator a new filter starts with.
        /// </summary>
        public enum ComparisonOperators
        {
            None,
            LowerThan,
            GreaterThan,
            Between
        }
    }
}
