/*
 * Stores a size filter as a comparison operator plus two size values, each an integer count of
 * bytes, KB or MB that converts to bytes on request. The filter itself performs no comparison.
 */
namespace MelroLia
{
    public class FileSizeFilter
    {
        public enum ComparisonOperators
        {
            None,
            LowerThan,
            GreaterThan,
            Between

        }

        /// <summary>
        /// Starts as None, the enum's first member.
        /// </summary>
        private ComparisonOperators mOperator;

        /// <summary>
        /// Both values start as zero bytes rather than null.
        /// </summary>
        private FileSizeValue mValue1 = new FileSizeValue();

        private FileSizeValue mValue2 = new FileSizeValue();



        public ComparisonOperators Operator
        {
            get { return mOperator; }
            set { mOperator = value; }
        }


        public FileSizeValue Value1
        {
            get { return mValue1; }
            set { mValue1 = value; }
        }

        public FileSizeValue Value2
        {
            get { return mValue2; }
            set { mValue2 = value; }
        }


    }

    public class FileSizeValue
    {
        public enum Units
        {
            B,
            KB,
            MB
        }

        private Units mUnit;

        private int mValue;


        public Units Unit
        {
            get { return mUnit; }
            set { mUnit = value; }
        }

        public int Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public long GetFileSizeInBytes()
        {
            switch (Unit)
            {
                case Units.B:
                    return Value;
                case Units.KB:
                    // The long literal forces 64-bit arithmetic, so 5 MB gives 5 * 1024L * 1024 =
                    // 5,242,880 and large int values cannot overflow.
                    return Value * 1024L;
                case Units.MB:
                    return Value * 1024L * 1024;
                // Only a cast value outside the three units reaches here, and it is read as bytes.
                default:    // No Unit So B
                    return this.Value;
            }
        }




    }




}
