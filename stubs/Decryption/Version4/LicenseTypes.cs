// Stand-in for the licence information types of Decryption.Version4 (in-house licence library, not in the
// repository): only the members the callers use.
using System.Security.Cryptography;
using System.Text;

namespace Decryption.Version4
{
    /// <summary>Licence type of a read licence. Demo and Evaluation name the same demo type.</summary>
    public enum PIDType
    {
        Demo,
        Evaluation = Demo,
        TEMPORARY
    }

    public enum LicenseRejectReason
    {
        None,
        ExpiredRelease,
        MachineMismatch,
        WrongApplication,
        VersionNotCovered,
        Revalidation,
        ServerDown,
        NoEntitlement,
        InvocationError
    }

    public class PLInfo
    {
        public PIDType LType { get; set; }
        public DateTime PurchaseDate { get; set; }
    }

    public class StringEventArgs : EventArgs
    {
        public StringEventArgs(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    /// <summary>Product IDs the application recognises, set by the licence manager of each product.</summary>
    public static class FullIdInfo
    {
        public static string[] PID_Demo_30_Days = Array.Empty<string>();
        public static string[] PID_Users1_Years1 = Array.Empty<string>();
        public static string[] PID_Users1_Years3 = Array.Empty<string>();
        public static string[] PID_Users_1_Lifetime = Array.Empty<string>();
        public static string[] PID_Users5_Years1 = Array.Empty<string>();
        public static string[] PID_Users5_Years3 = Array.Empty<string>();
        public static string[] PID_Users_5_Lifetime = Array.Empty<string>();
        public static string[] PID_Users10_Years1 = Array.Empty<string>();
        public static string[] PID_Users10_Years3 = Array.Empty<string>();
        public static string[] PID_Users_10_Lifetime = Array.Empty<string>();
        public static string[] PID_Users25_Years1 = Array.Empty<string>();
        public static string[] PID_Users25_Years3 = Array.Empty<string>();
        public static string[] PID_Users_25_Lifetime = Array.Empty<string>();
        public static string[] PID_Users100_Years1 = Array.Empty<string>();
        public static string[] PID_Users100_Years3 = Array.Empty<string>();
        public static string[] PID_Users_100_Lifetime = Array.Empty<string>();
        public static string[] PID_Site_Years1 = Array.Empty<string>();
        public static string[] PID_Site_Years3 = Array.Empty<string>();
        public static string[] PID_Site_Lifetime = Array.Empty<string>();
        public static string[] PID_Enterprise_Years1 = Array.Empty<string>();
        public static string[] PID_Enterprise_Years3 = Array.Empty<string>();
        public static string[] PID_Enterprise_Lifetime = Array.Empty<string>();
        public static string[] PID_UsersC_Years1 = Array.Empty<string>();
        public static string[] PID_UsersC_Years3 = Array.Empty<string>();
        public static string[] PID_UsersC_Lifetime = Array.Empty<string>();
    }

    public static class HashProvider
    {
        /// <summary>Hash of a licence key as it goes into the manual licence download address (SHA-256, hex).</summary>
        public static string GetLicenseKeyHash(string key) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
    }
}
