using System.Security.Cryptography;
using System.Text;

namespace PrisaRel;

/// <summary>
/// Protects the stored mail password for the current Windows user (DPAPI). Systems without DPAPI keep
/// it only encoded, marked by a prefix, so settings stay readable there.
/// </summary>
public static class PasswordProtection
{
    private const string PlainPrefix = "b64:";
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes(AppInfo.AppName);

    public static string Protect(string plain)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(plain);
        if (!OperatingSystem.IsWindows())
            return PlainPrefix + Convert.ToBase64String(bytes);
        return Convert.ToBase64String(ProtectedData.Protect(bytes, Entropy, DataProtectionScope.CurrentUser));
    }

    public static string Unprotect(string stored)
    {
        if (stored.StartsWith(PlainPrefix, StringComparison.Ordinal))
            return Encoding.UTF8.GetString(Convert.FromBase64String(stored[PlainPrefix.Length..]));
        if (!OperatingSystem.IsWindows())
            throw new PlatformNotSupportedException("Das Kennwort wurde unter Windows geschützt und ist hier nicht lesbar.");
        return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), Entropy, DataProtectionScope.CurrentUser));
    }
}
