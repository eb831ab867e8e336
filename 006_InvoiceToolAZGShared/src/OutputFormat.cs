/*
 * Declares two output formats; ZugferdEn16931 is zero, the default value.
 */
namespace PrisaRel;

public enum OutputFormat
{
    ZugferdEn16931,
    XRechnung
}
