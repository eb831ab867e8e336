namespace PrisaRel
{
    /// <summary>Internal data folder below the data root (error log, drafts, mail state, journal).</summary>
    public static class DATA
    {
        public const string Folder = ".iDMS";
    }

    /// <summary>Work folder layout of one invoice in the review folder.</summary>
    public static class Workdir
    {
        /// <summary>Subfolder holding the PDF as it was received.</summary>
        public const string ReceivedSubdir = "original";
    }

    /// <summary>File names of the validation report.</summary>
    public static class ReportWriter
    {
        /// <summary>Ending of the validation report beside each output.</summary>
        public const string ReportSuffix = ".Pruefbericht.html";
    }

    /// <summary>Name of the program's own folder in the temp directory.</summary>
    public static class TempFolderNameCore
    {
        public const string AppRoot = "AutomaticZugferdGenerator";
    }

    /// <summary>Names shared by profile files, backups and receipts.</summary>
    public static class ProfileIO
    {
        /// <summary>Product name: written into backup manifests and onto the visual receipt.</summary>
        public const string AppName = AppInfo.AppName;
    }

    /// <summary>Language codes of the program texts.</summary>
    public static class LanguageCodes
    {
        public const string German = "de";
        public const string English = "en";
    }

    /// <summary>Stage of the pipeline that rejected an invoice (prefix of each rejection reason).</summary>
    public enum RejectionStage
    {
        Interpretation,
        TextCheck,
        Validation
    }
}

namespace MelroLia
{
    /// <summary>Product-wide folder names.</summary>
    public static class Product
    {
        public static class Folders
        {
            /// <summary>Default error folder below the input folder.</summary>
            public const string Errors = "Errors";
            /// <summary>Default review folder below the input folder.</summary>
            public const string Review = "Review";
            /// <summary>Default folder for processed originals below the input folder.</summary>
            public const string Processed = "Processed";
            /// <summary>Internal data folder below the data root.</summary>
            public const string Internal = PrisaRel.DATA.Folder;
        }
    }
}

namespace AZG.Database
{
    /// <summary>Folder names of the processor's own records below the data root.</summary>
    public static class WireNames
    {
        public const string System = PrisaRel.DATA.Folder;
        public const string Folder_Journal = "Journal";
    }
}
