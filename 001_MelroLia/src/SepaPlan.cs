namespace MelroLia
{
    /// <summary>
    /// Lightweight result of SEPA planning: either a payment to execute,
    /// or a skip / error message. Needs no file system access, so
    /// the planning logic stays testable independently of the task infrastructure.
    /// </summary>
    public sealed class SepaPlan
    {
        public enum Outcomes
        {
            Pay,
            Skip,
            Error
        }

        /// <summary>
        /// Result of planning.
        /// </summary>
        public Outcomes Outcome { get; init; }

        /// <summary>
        /// Skip or error reason.
        /// </summary>
        public string Message { get; init; } = string.Empty;

        /// <summary>
        /// The building blocks of the payment to be executed.
        /// Not set for the Skip and Error outcomes.
        /// </summary>
        public SepaPayment Payment { get; init; }

        /// <summary>
        /// Cash-discount amount.
        /// </summary>
        public decimal CashDiscountAmount { get; init; }

        /// <summary>
        /// Applied cash-discount percentage.
        /// </summary>
        public decimal CashDiscountPercent { get; init; }

        internal static SepaPlan Skip(string message)
        {
            return new SepaPlan { Outcome = Outcomes.Skip, Message = message };
        }

        internal static SepaPlan PostponePay(string message)
        {
            return new SepaPlan { Outcome = Outcomes.Error, Message = message };
        }
    }
}
