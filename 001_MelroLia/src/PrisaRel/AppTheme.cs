/*
 * Declares three theme values; System comes first, so it is the default.
 */
namespace PrisaRel;

public enum AppTheme
{
    System,
    Light,
    Dark
}
