/*
 * Declares three concerns; Problem is zero and the default value.
 */
namespace PrisaRel;

public enum SupportConcern
{
    Problem,
    Setup,
    Other
}
