namespace MelroLia
{
    /// <summary>
    /// Filter dimension for the toolbar-side search field above the process log grid.
    /// </summary>
    public enum LogSearchField
    {
        /// <summary>
        /// All is value 0, so an unset filter defaults to All.
        /// </summary>
        All,
        Profile,
        FileName,
        Folder,
        InvoiceId,
        Seller,
        Amount,
        Attachment,
        Status,
        DateProcessed,
        DateInvoice,
    }
}
