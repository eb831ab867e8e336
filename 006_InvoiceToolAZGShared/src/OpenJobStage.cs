/*
 * Declares two job stages; OutputFiled is zero and OriginalFiled is one.
 */
namespace PrisaRel;

public enum OpenJobStage
{
    OutputFiled,

    OriginalFiled
}
