// Texts and names of ResultPreviewBuilder.
namespace DEIC0.RandomData
{
    internal static class EZ_6MU0E
    {
        /// <summary>Work subfolder of a preview run.</summary>
        public static string _2JVIDQ() => "Vorschau";
        public static string _3IJGJV() => "Ziel ist die Datei selbst – nichts zu kopieren.";
        /// <summary>Ending of a recipient error that came from the CSV list.</summary>
        public static string _2TVS4RA() => " (CSV-Empfängerliste)";
        public static string _YHC10I() => "Dieser Aufgabentyp wird in der Vorschau nicht dargestellt.";
    }

    internal static class EZ_KUILP
    {
        /// <summary>Guid format of the preview's work folder.</summary>
        public static string LLS0OO() => "N";
        public static string SIF9NM() => "Kein Empfänger angegeben.";
    }
}

namespace DEIC0.AxpPayload
{
    internal static class EZ_Q3NMB
    {
        /// <summary>Output extension for XRechnung.</summary>
        public static string FTK18T() => ".xml";
        /// <summary>Extension of the visual receipt attachment.</summary>
        public static string USXH0M() => ".tif";
    }

    internal static class EZ_2L9QF
    {
        /// <summary>Output extension for ZUGFeRD.</summary>
        public static string G02AOF() => ".pdf";
        public static string PWKCDC() => "Ungültige Kopie-Adresse: ";
    }

    internal static class EZ_5D7I8
    {
        /// <summary>Start of an invalid-recipient error; the recipient's source and "): address" follow.</summary>
        public static string AGSLI1() => "Ungültige Empfängeradresse (Empfänger";
    }
}
