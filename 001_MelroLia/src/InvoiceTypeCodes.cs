/*
 * Named integer invoice type codes, so callers compare against names rather than bare numbers.
 * Because these are const, each value is copied into calling assemblies at compile time, so
 * changing a value requires rebuilding those callers.
 */
namespace MelroLia
{
    /// <summary>
    /// Numeric invoice type codes (UNTDID 1001).
    /// </summary>
    public static class InvoiceTypeCodes
    {
        public const int DebitnoteRelatedToFinancialAdjustments = 84;
        public const int SelfBilledCreditNote = 261;
        public const int PartialInvoice = 326;
        public const int Invoice = 380;
        public const int CreditNote = 381;
        public const int DebitNote = 383;
        public const int Correction = 384;
        public const int ConsolidatedInvoice = 385;
        public const int PrepaymentInvoice = 386;
        public const int HireInvoice = 387;
        public const int TaxInvoice = 388;
        public const int SelfBilledInvoice = 389;
        public const int ReversalOfDebit = 457;
        public const int InsurersInvoice = 575;
        public const int ForwardersInvoice = 623;
        public const int InvoiceInformation = 751;
        public const int FreightInvoice = 780;
        /// <summary>
        /// This value and ProformaInvoice below break numeric order, so the list is not sorted; all
        /// twenty values are distinct.
        /// </summary>
        public const int PaymentValuation = 204;
        public const int ProformaInvoice = 325;
        public const int CustomsInvoice = 935;
    }
}
