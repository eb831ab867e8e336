// Stand-in for Rebex.Licensing (Rebex components are paid and not served): holds the key the callers set;
// the stand-in needs none.
namespace Rebex
{
    public static class Licensing
    {
        public static string? Key { get; set; }
    }
}
