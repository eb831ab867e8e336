/*
 * Declares four start modes; Automatic, not Unknown, is the default zero value.
 */
namespace PrisaRel;

public enum ServiceStartMode
{
    Automatic,
    Manual,
    Disabled,
    Unknown
}
