namespace MelroLia
{
    // NotApplicable is the resting state for non-PDF inputs; the other four cover the PDF envelope outcomes.
    public enum PdfEnvelopeStatus
    {
        /// <summary>
        /// NotApplicable is 0, so an unset status defaults to the non-PDF resting state.
        /// </summary>
        NotApplicable,
        NotChecked,
        Ok,
        Warnings,
        Invalid,
    }
}
