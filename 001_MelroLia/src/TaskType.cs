using System.Linq;
using System.Threading.Tasks;

namespace MelroLia
{
    /// <summary>
    /// Task actions from CSV file Tasks.csv. WARNING: ADDITION ONLY AT THE END FOR COMPATIBILITY!
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// The numeric values are the contract: inserting or reordering members shifts every later
        /// value, and None stays 0.
        /// </summary>
        None,
        Rename,
        Move,
        Copy,
        SaveFile,
        SaveAttachments,
        SaveExtract,
        SaveAsPDFFile,
        Print,
        PrintAttachments,
        SendEmail,
        Delete,
        SaveToDatabase,
        DatevExport,
        SaveValidationReport,
        SepaCreditTransfer,
    }
}
