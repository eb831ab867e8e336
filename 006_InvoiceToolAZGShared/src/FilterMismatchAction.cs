/*
 * Declares three actions; ErrorFolder is zero and therefore the default.
 */
namespace PrisaRel;

public enum FilterMismatchAction
{
    ErrorFolder,
    ProcessedFolder,
    CustomFolder
}
