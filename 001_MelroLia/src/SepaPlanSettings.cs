namespace MelroLia
{
    /// <summary>
    /// The task's already-validated SEPA settings, detached from the task
    /// infrastructure. <see cref="SepaPlanner"/> builds the payment from
    /// this, decoupled from file system and task framework.
    /// </summary>
    public sealed class SepaPlanSettings
    {
        /// <summary>
        /// Debtor account and institution.
        /// </summary>
        public SepaDebtor Debtor { get; set; } = new SepaDebtor();

        /// <summary>
        /// Credit transfer method.
        /// </summary>
        public TaskSettingsSepaCreditTransfer.ExecutionModes ExecutionMode { get; set; }

        /// <summary>
        /// Business days before the due date.
        /// </summary>
        public int BusinessDaysBeforeDueDate { get; set; } = 1;

        /// <summary>
        /// Whether a cash discount is applied.
        /// </summary>
        public bool UseCashDiscount { get; set; } = false;

        /// <summary>
        /// Replace "special" characters with the closest basic character
        /// according to the SEPA rules.
        /// </summary>
        public bool ReplaceSpecialCharacters { get; set; } = false;

        /// <summary>
        /// Fixed remittance text.
        /// </summary>
        public string RemittanceInformation { get; set; } = string.Empty;
    }
}
