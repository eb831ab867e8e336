namespace MelroLia
{
    /// <summary>
    /// Discriminator for a "Move to ..." target slot.
    /// </summary>
    public enum MoveTargetKind
    {
        Errors,
        NoFilterMatch,
        NoInvoiceData,
    }
}
