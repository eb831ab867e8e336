namespace MelroLia
{
    /// <summary>
    /// Constants shared by several parts of MelroLia (file suffixes, formats, separators, names).
    /// </summary>
    public static class Constants
    {
        /// <summary>UTC time stamps in the invoice database; sortable as text.</summary>
        public const string cDatabaseDateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
        /// <summary>Suffix of an original (PDF) invoice file.</summary>
        public const string ORIGINALFILE = ".pdf";
        /// <summary>Suffix of a ZUGFeRD/XRechnung (XML) invoice file.</summary>
        public const string ZUGFERDFILE = ".xml";
        /// <summary>Marker of a maximized window in a stored window size.</summary>
        public const string sMAXIMIZED = "Maximized";
    }

    /// <summary>File names of the spool files through which the processor hands processed invoices on.</summary>
    public static class TransferFileNaming
    {
        public const string SpoolExtension = ".ifi";
        public const string EntryExtension = SpoolExtension;
        public const string InProgressExtension = ".ifi.tmp";
        public const string SequenceFormat = "D10";
        public const string SequenceSeparator = "_";
        public const string SpoolTimestampFormat = "yyyyMMddHHmmssfff";
    }

    /// <summary>File suffixes of the report state and the reprocess queue.</summary>
    public static class Shared
    {
        public const string cFileExtensionOptions = ".json";
        public const string cFileExtensionSpool = ".spool";
        public const string cFileExtensionRequest = ".request";
    }

    public static class StorageExtensions
    {
        /// <summary>The report is an Excel workbook (see ReportGenerator).</summary>
        public const string cReportExtension = ".xlsx";
    }

    public static class ZIPFile
    {
        public const string JsonFileExtension = "json";
    }

    public static class PdfMailer
    {
        public const string EmlFileExtension = "eml";
    }

    public static class AppConstants
    {
        public const string LineBreak = "\r\n";
        public const string SpacesBetweenList = "\r";
    }

    /// <summary>Namespaces whose stack frames count as own code in the error log.</summary>
    public static class CryptoConstants
    {
        public const string AxpNamespaceRoot = "MelroLia";
        public const string ParserNamespaceRoot = "InvoiceRecognition";
        public const string ZugferdNamespaceRoot = "s2industries.ZUGFeRD";
    }

    public static class ProductConst
    {
        public const string cCredentialManagerTargetPrefix = "AutomaticZugferdGenerator:";
    }

    /// <summary>Separators of filter texts (see FilterTextMatcher.NormalizeAndOrPlaceholders).</summary>
    public static class TaskItem
    {
        public const string ANDPattern = "AND_KEY";
        public const string sqlOR = "OR_KEY";
        public const string LEGACY_SQL_OR = "||";
        public const string NEW_LINE = "\n";
    }

    public static class TaskData
    {
        public const string cUserPath_InvoiceVisualization = "InvoiceVisualization";
    }

    public static class InvoiceOptions
    {
        /// <summary>Line separator of note and column texts on the printed invoice.</summary>
        public const string Separator = "\r\n";
    }

    public static class Globals
    {
        public static class Invariant
        {
            public static class Resources
            {
                public const string N_A = "n/a";
            }
        }
    }

    /// <summary>Kinds of printable line items (the line status reason code, BT-X-7): only detail lines count for the totals.</summary>
    public static class LineKinds
    {
        public const string BaseItem = "DETAIL";
    }
}

namespace ELRENEXServices.Services
{
    public static class TaskSettingsService
    {
        public const string cFileExtension_XML_file = ".xml";
        public const string cFileExtension_PDF_file = ".pdf";
    }
}

namespace ZXP.RebexZip
{
    /// <summary>
    /// Values the obfuscated build kept as secrets. The licence key of the PDF library is a placeholder:
    /// no key ships with the source (the stand-in library needs none).
    /// </summary>
    public static class Secrets
    {
        /// <summary>Licence key ciphertext (hex) of the PDF library: none ships (the stand-in library needs no key).</summary>
        public const string s00003 = "";
        /// <summary>Passphrase of the licence key: none.</summary>
        public const string s00004 = "";
        /// <summary>Message left when a PDF holds no XML attachment: none.</summary>
        public const string s00008 = "";
        public const string s00012 = ".pdf";
        public const string s00013 = ".xml";
        /// <summary>Folder of the extract collector index files.</summary>
        public const string s00014 = "ExtractCollectorIndex";
    }
}

namespace MelroLia
{
    /// <summary>Separators used when texts are put together (see Data.Separators).</summary>
    public static class SharedData
    {
        public enum Separator
        {
            Colon,
            Comma,
            Dot,
            Hyphen,
            Semicolon,
            Tab,
            ClosingParenthesis
        }
    }

    public static class Data
    {
        public static readonly IReadOnlyDictionary<SharedData.Separator, string> Separators = new Dictionary<SharedData.Separator, string>
        {
            [SharedData.Separator.Colon] = ": ",
            [SharedData.Separator.Comma] = ", ",
            [SharedData.Separator.Dot] = ".",
            [SharedData.Separator.Hyphen] = " - ",
            [SharedData.Separator.Semicolon] = "; ",
            [SharedData.Separator.Tab] = "\t",
            [SharedData.Separator.ClosingParenthesis] = ")",
        };
    }
}
