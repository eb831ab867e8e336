namespace PrisaRel
{
    // Stand-in: IPCData, InvoicePipeline and JobJournal keep their own texts as encoded literals. The build's hidden
    // texts are not in the repository and are not decoded: every literal gives the same fixed placeholder.
    public static partial class IPCData
    {
        static string base64Decode(string s) => "hidden_text";
    }

    public static partial class InvoicePipeline
    {
        static string base64Decode(string s) => "hidden_text";
    }

    public sealed partial class JobJournal
    {
        static string base64Decode(string s) => "hidden_text";
    }
}
