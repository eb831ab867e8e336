/*
 * Filters by one invoice type: while InvoiceType still equals cNotEvaluated, every type passes;
 * once it is set, only an exact match passes.
 */
namespace MelroLia
{
    public class InvoiceTypeFilter
    {
        public const int cNotEvaluated = -1;

        private int m_InvoiceType = cNotEvaluated;

        public InvoiceTypeFilter()
        {
        }

        public int InvoiceType
        {
            get
            {
                return this.m_InvoiceType;
            }
            set
            {
                this.m_InvoiceType = value;
            }
        }

        public bool GetIsValidInvoiceType(int invoiceType)
        {
            // Setting InvoiceType back to -1 turns the filter off again.
            if (this.InvoiceType == cNotEvaluated)
            {
                return true;
            }

            return invoiceType == this.InvoiceType;
        }
    }
}
