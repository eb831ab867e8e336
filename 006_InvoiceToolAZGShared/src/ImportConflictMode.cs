/*
 * Declares three conflict modes; Overwrite, listed first, is the default zero value.
 */
namespace PrisaRel;

public enum ImportConflictMode
{
    Overwrite,
    AddAsCopy,
    Skip
}
