/*
 * Declares five origins; Fixed is zero, while None comes last at four.
 */
namespace PrisaRel;

public enum RecipientOrigin
{
    Fixed,
    Csv,
    Invoice,
    Fallback,
    None
}
