namespace MelroLia
{
    // Sub-reason tokens for a PDF envelope whose status is NotChecked.
    public static class PdfEnvelopeNotCheckedReasons
    {
        /// <summary>
        /// Values are plain strings, so their exact spelling and case are the contract.
        /// </summary>
        public const string Disabled = "DISABLED";

        public const string XmlNotChecked = "XML-NOT-CHECKED";

        public const string ReadError = "READ-ERROR";
    }
}
