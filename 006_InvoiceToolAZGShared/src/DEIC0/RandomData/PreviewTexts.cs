// Texts and names of ResultPreviewBuilder, read under mangled names. Stand-ins: the build's hidden texts are not in the
// repository and are not decoded; each member gives the fixed placeholder "hidden_text", except LLS0OO, which
// ResultPreviewBuilder hands to Guid.ToString as a format and whose placeholder is therefore "D".
namespace DEIC0.RandomData
{
    internal static class EZ_6MU0E
    {
        public static string _2JVIDQ() => "hidden_text";
        public static string _3IJGJV() => "hidden_text";
        public static string _2TVS4RA() => "hidden_text";
        public static string _YHC10I() => "hidden_text";
    }

    internal static class EZ_KUILP
    {
        public static string LLS0OO() => "D";
        public static string SIF9NM() => "hidden_text";
    }
}

namespace DEIC0.AxpPayload
{
    internal static class EZ_Q3NMB
    {
        public static string FTK18T() => "hidden_text";
        public static string USXH0M() => "hidden_text";
    }

    internal static class EZ_2L9QF
    {
        public static string G02AOF() => "hidden_text";
        public static string PWKCDC() => "hidden_text";
    }

    internal static class EZ_5D7I8
    {
        public static string AGSLI1() => "hidden_text";
    }
}
