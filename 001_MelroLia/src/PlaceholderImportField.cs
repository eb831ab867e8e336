/*
 * Selects whether a placeholder import fills the folder or the file name.
 */
namespace MelroLia
{
    public enum PlaceholderImportField { Folder, FileName}
}
