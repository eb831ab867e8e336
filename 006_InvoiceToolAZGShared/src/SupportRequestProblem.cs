/*
 * Declares five problems; DescriptionMissing is zero, so a default value reads as it.
 */
namespace PrisaRel;

public enum SupportRequestProblem
{
    DescriptionMissing,
    InvoicesMissing,
    AgreementMissing,
    CorpusUseMissing,
    InvalidEmail
}
