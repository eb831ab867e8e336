/*
 * Declares two recipient types; Fixed is zero, the default value.
 */
namespace PrisaRel;

public enum RecipientType
{
    Fixed,
    Csv
}
