/*
 * Holds one or two decimal bounds for a numeric filter criterion.
 */
using System.Globalization;

namespace MelroLia
{
    public class FilterNumberSettings
    {
        public FilterNumberSettings()
        { }

        public decimal Value1 { get; set; }
        /// <summary>
        /// Read only for Between; either bound may be larger.
        /// </summary>
        public decimal Value2 { get; set; }

        public override string ToString() =>
            Value1.ToString(CultureInfo.CurrentCulture);
    }
}
