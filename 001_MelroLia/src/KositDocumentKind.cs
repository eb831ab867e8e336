/*
 * Classifies a document as UBL invoice, UBL credit note, CII or Unknown.
 */
namespace MelroLia
{
    public enum KositDocumentKind
    {
        Unknown,
        UblInvoice,
        UblCreditNote,
        Cii
    }
}
