/*
 * Declares five options; AddNumbering, listed first, is the default zero value.
 */
namespace PrisaRel;

public enum FileExistsOption
{
    AddNumbering,
    Overwrite,
    Cancel,
    AddDateProcessed,
    AddTimeProcessed
}
