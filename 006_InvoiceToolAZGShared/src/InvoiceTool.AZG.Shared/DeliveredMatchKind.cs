/*
 * Three named choices, numbered 0 to 2 in the order listed.
 */
namespace PrisaRel;

public enum DeliveredMatchKind
{
    SameFile,
    SameInvoice,
    SameNumber
}
