/*
 * Declares seven outcomes; GueltigRichtig is zero and Fehler, listed last, is six.
 */
namespace PrisaRel;

public enum Outcome
{
    GueltigRichtig,
    GueltigFalsch,
    Abgelehnt,
    OhneSoll,
    SollUngueltig,
    SollWiderspricht,
    Fehler
}
