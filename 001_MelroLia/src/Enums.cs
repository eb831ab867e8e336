/*
 * Two enums grade how serious a validation finding is and give a document's overall validation
 * result.
 */
namespace MelroLia
{
    public enum ValidationSeverity
    {
        Error,
        Warning,
        Information
    }

    public enum ValidationStatus
    {
        NotChecked,
        Valid,
        ValidWithWarnings,
        Invalid,
        SchemaError
    }
}
