/*
 * Turns a nullable ZUGFeRD allowance reason code into display text held in SharedGlobalStrings. A
 * null code gives an empty string. Each code listed in the switch returns the string property
 * matching its name. Any other value falls back to the enum's own ToString text, so an unlisted
 * code still produces readable, if untranslated, output.
 */
using s2industries.ZUGFeRD;

namespace MelroLia
{
    public class AllowanceReasonCodeHelper
    {
        public AllowanceReasonCodeHelper() { }

        /// <summary>
        /// The method is static, so callers need no instance of the class.
        /// </summary>
        public static string GetAllowanceReasonCodeAsString(AllowanceReasonCodes? allowanceReasonCode)
        {
            // For example, null returns "" before any lookup takes place.
            if (!allowanceReasonCode.HasValue)
            {
                return string.Empty;
            }

            if (allowanceReasonCode.HasValue)
            {
                // Adding a new case requires a matching SharedGlobalStrings property; without a
                // case, a code reaches the fallback below.
                switch (allowanceReasonCode.Value)
                {
                    case AllowanceReasonCodes.BonusForWorksAheadOfSchedule:
                        return SharedGlobalStrings.AllowanceReasonCode_BonusForWorksAheadOfSchedule;
                    case AllowanceReasonCodes.OtherBonus:
                        return SharedGlobalStrings.AllowanceReasonCode_OtherBonus;
                    case AllowanceReasonCodes.ManufacturersConsumerDiscount:
                        return SharedGlobalStrings.AllowanceReasonCode_ManufacturersConsumerDiscount;
                    case AllowanceReasonCodes.DueToMilitaryStatus:
                        return SharedGlobalStrings.AllowanceReasonCode_DueToMilitaryStatus;
                    case AllowanceReasonCodes.DueToWorkAccident:
                        return SharedGlobalStrings.AllowanceReasonCode_DueToWorkAccident;
                    case AllowanceReasonCodes.SpecialAgreement:
                        return SharedGlobalStrings.AllowanceReasonCode_SpecialAgreement;
                    case AllowanceReasonCodes.ProductionErrorDiscount:
                        return SharedGlobalStrings.AllowanceReasonCode_ProductionErrorDiscount;
                    case AllowanceReasonCodes.NewOutletDiscount:
                        return SharedGlobalStrings.AllowanceReasonCode_NewOutletDiscount;
                    case AllowanceReasonCodes.SampleDiscount:
                        return SharedGlobalStrings.AllowanceReasonCode_SampleDiscount;
                    case AllowanceReasonCodes.EndOfRangeDiscount:
                        return SharedGlobalStrings.AllowanceReasonCode_EndOfRangeDiscount;
                    case AllowanceReasonCodes.IncotermDiscount:
                        return SharedGlobalStrings.AllowanceReasonCode_IncotermDiscount;
                    case AllowanceReasonCodes.PointOfSalesThresholdAllowance:
                        return SharedGlobalStrings.AllowanceReasonCode_PointOfSalesThresholdAllowance;
                    case AllowanceReasonCodes.MaterialSurchargeDeduction:
                        return SharedGlobalStrings.AllowanceReasonCode_MaterialSurchargeDeduction;
                    case AllowanceReasonCodes.Discount:
                        return SharedGlobalStrings.AllowanceReasonCode_Discount;
                    case AllowanceReasonCodes.SpecialRebate:
                        return SharedGlobalStrings.AllowanceReasonCode_SpecialRebate;
                    case AllowanceReasonCodes.FixedLongTerm:
                        return SharedGlobalStrings.AllowanceReasonCode_FixedLongTerm;
                    case AllowanceReasonCodes.Temporary:
                        return SharedGlobalStrings.AllowanceReasonCode_Temporary;
                    case AllowanceReasonCodes.Standard:
                        return SharedGlobalStrings.AllowanceReasonCode_Standard;
                    case AllowanceReasonCodes.YearlyTurnover:
                        return SharedGlobalStrings.AllowanceReasonCode_YearlyTurnover;
                }
            }

            // This is reached for enum members the switch does not list, and for integer values
            // cast to the enum that match no member. In the second case ToString yields the number
            // as text, for example "999".
            return allowanceReasonCode?.ToString() ?? string.Empty;
        }
    }
}
