using System.Text;

namespace PrisaRel
{
    // Literals of these classes are kept base64-encoded; this decodes them.
    public static partial class IPCData
    {
        static string base64Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }

    public static partial class InvoicePipeline
    {
        static string base64Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }

    public sealed partial class JobJournal
    {
        static string base64Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }
}
