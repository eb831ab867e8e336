/*
 * Declares twenty-six kinds numbered from zero in declaration order; Scan is the default value and
 * Other, listed last, is twenty-five.
 */
namespace PrisaRel;

public enum AdviceKind
{
    Scan,
    Proforma,
    Currency,
    TableHeader,
    LineCheck,
    InvoiceNo,
    InvoiceDate,
    Buyer,
    BuyerLineCut,
    TotalMissing,
    TotalMismatch,
    VatRounding,
    TaxRateWithoutLine,
    ZeroRate,
    TaxNoteConflict,
    BuyerVatIdMissing,
    DocumentAllowance,
    TextCheck,
    TextCheckAmount,
    Validator,
    Filter,
    Duplicate,
    PdfA,
    Password,
    Signed,
    Other
}
