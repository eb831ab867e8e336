/*
 * Stores, reads and deletes generic Windows Credential Manager entries through P/Invoke into
 * advapi32. Each public call prefixes the caller's target with a product constant, so callers pass
 * only the suffix. Passwords travel as UTF-16 bytes in both directions. Unmanaged memory for
 * writes is allocated and freed within SaveCredential, and the buffer returned by a read is
 * released with CredFree. Failures surface as false, and exceptions are written to the error log.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MelroLia;

/// <summary>
/// Helper-Klasse für die Windows Credential Manager API (Credential Locker).
/// Stellt Methoden zum sicheren Speichern, Lesen und Löschen von Anmeldeinformationen bereit.
/// </summary>
public static class CredentialManagerHelper
{
    #region Windows API Imports

    /// <summary>
    /// Mirrors the native CREDENTIAL layout field by field, so reordering fields would corrupt
    /// every call. Strings are IntPtr so the code allocates and frees them itself.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct CREDENTIAL
    {
        public uint Flags;
        public CRED_TYPE Type;
        public IntPtr TargetName;
        public IntPtr Comment;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
        public uint CredentialBlobSize;
        public IntPtr CredentialBlob;
        public CRED_PERSIST Persist;
        public uint AttributeCount;
        public IntPtr Attributes;
        public IntPtr TargetAlias;
        public IntPtr UserName;
    }

    private enum CRED_TYPE : uint
    {
        CRED_TYPE_GENERIC = 1,
    }

    private enum CRED_PERSIST : uint
    {
        /// <summary>
        /// Keeps the entry for later logon sessions of the same user on this computer.
        /// </summary>
        CRED_PERSIST_LOCAL_MACHINE = 2,
    }

    [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool CredWrite([In] ref CREDENTIAL Credential, [In] uint Flags);

    [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool CredRead(string target, CRED_TYPE type, int reservedFlag, out IntPtr credentialPtr);

    [DllImport("advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool CredDelete(string target, CRED_TYPE type, int flags);

    [DllImport("advapi32.dll", EntryPoint = "CredFree", SetLastError = true)]
    private static extern bool CredFree([In] IntPtr cred);

    #endregion

    #region Public Methods

    /// <summary>
    /// Erzeugt einen eindeutigen Zielnamen für die Credential-Speicherung.
    /// </summary>
    public static string GetGenericTarget(string key)
        => ProductConst.cCredentialManagerTargetPrefix + SanitizeTargetPart(key);

    /// <summary>
    /// Null or empty becomes "default". Any character other than a letter, digit, underscore,
    /// hyphen or dot becomes an underscore, and the result is cut to 256 characters. Example: "a
    /// b@c" gives "a_b_c".
    /// </summary>
    private static string SanitizeTargetPart(string key)
    {
        if (string.IsNullOrEmpty(key))
            return "default";

        StringBuilder sanitized = new StringBuilder();
        foreach (char character in key)
            sanitized.Append(char.IsLetterOrDigit(character) || character == '_' || character == '-' || character == '.' ? character : '_');

        string result = sanitized.ToString();
        return result.Length <= 256 ? result : result.Substring(0, 256);
    }

    /// <summary>
    /// Speichert Anmeldeinformationen im Windows Credential Manager.
    /// </summary>
    public static bool SaveCredential(string target, string password, string username = null)
    {
        if (string.IsNullOrEmpty(target))
            return false;

        // Uses the same prefixing as TryGetPassword and DeleteCredential, so all three address one
        // entry for a given target.
        string targetName = ProductConst.cCredentialManagerTargetPrefix + target;
        // A null password is stored as a zero-byte blob. UTF-16 matches the decoding in
        // TryGetPassword.
        byte[] passwordBytes = Encoding.Unicode.GetBytes(password ?? string.Empty);

        CREDENTIAL credential = new CREDENTIAL
        {
            Type = CRED_TYPE.CRED_TYPE_GENERIC,
            TargetName = Marshal.StringToCoTaskMemUni(targetName),
            CredentialBlobSize = (uint)passwordBytes.Length,
            CredentialBlob = Marshal.AllocCoTaskMem(passwordBytes.Length),
            Persist = CRED_PERSIST.CRED_PERSIST_LOCAL_MACHINE,
            UserName = string.IsNullOrEmpty(username) ? IntPtr.Zero : Marshal.StringToCoTaskMemUni(username)
        };

        try
        {
            Marshal.Copy(passwordBytes, 0, credential.CredentialBlob, passwordBytes.Length);
            return CredWrite(ref credential, 0);
        }
        catch (Exception ex)
        {
            ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            return false;
        }
        finally
        {
            // Runs on success, failure and exception alike. Each pointer is freed only if it was
            // allocated; UserName stays zero without a username.
            if (credential.TargetName != IntPtr.Zero)
                Marshal.FreeCoTaskMem(credential.TargetName);
            if (credential.CredentialBlob != IntPtr.Zero)
                Marshal.FreeCoTaskMem(credential.CredentialBlob);
            if (credential.UserName != IntPtr.Zero)
                Marshal.FreeCoTaskMem(credential.UserName);
        }
    }

    /// <summary>
    /// Liest ein Passwort aus dem Windows Credential Manager.
    /// </summary>
    public static bool TryGetPassword(string target, out string password)
    {
        password = null;

        if (string.IsNullOrEmpty(target))
            return false;

        string targetName = ProductConst.cCredentialManagerTargetPrefix + target;
        IntPtr credentialPtr = IntPtr.Zero;

        try
        {
            // A missing entry returns plain false without logging.
            if (!CredRead(targetName, CRED_TYPE.CRED_TYPE_GENERIC, 0, out credentialPtr))
                return false;

            // The struct copy still points into the CredRead buffer, so the blob is copied out
            // here before CredFree runs in finally.
            CREDENTIAL credential = Marshal.PtrToStructure<CREDENTIAL>(credentialPtr);
            if (credential.CredentialBlob != IntPtr.Zero && credential.CredentialBlobSize > 0)
            {
                byte[] passwordBytes = new byte[credential.CredentialBlobSize];
                Marshal.Copy(credential.CredentialBlob, passwordBytes, 0, (int)credential.CredentialBlobSize);
                password = Encoding.Unicode.GetString(passwordBytes);
            }
            // An entry with an empty blob still returns true with the password left null, and
            // CredentialExists counts it as present.
            return true;
        }
        catch (Exception ex)
        {
            ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            return false;
        }
        finally
        {
            if (credentialPtr != IntPtr.Zero)
                CredFree(credentialPtr);
        }
    }

    /// <summary>
    /// Löscht einen gespeicherten Eintrag aus dem Windows Credential Manager.
    /// </summary>
    public static bool DeleteCredential(string target)
    {
        if (string.IsNullOrEmpty(target))
            return false;

        string targetName = ProductConst.cCredentialManagerTargetPrefix + target;

        try
        {
            // Returns false when no such entry exists; nothing is logged in that case.
            return CredDelete(targetName, CRED_TYPE.CRED_TYPE_GENERIC, 0);
        }
        catch (Exception ex)
        {
            ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            return false;
        }
    }

    /// <summary>
    /// Prüft, ob ein Eintrag im Windows Credential Manager existiert.
    /// </summary>
    public static bool CredentialExists(string target)
        => TryGetPassword(target, out _);

    /// <summary>
    /// Prüft, ob der Credential Manager auf diesem System verfügbar ist.
    /// </summary>
    public static bool IsAvailable()
    {
        try
        {
            // A fresh GUID target avoids touching any real entry. The result reflects only the
            // write, and a failed cleanup delete is ignored.
            string testTarget = ProductConst.cCredentialManagerTargetPrefix + Guid.NewGuid().ToString("N");
            bool writeSuccess = SaveCredential(testTarget, "test", null);

            if (writeSuccess)
                DeleteCredential(testTarget);

            return writeSuccess;
        }
        catch
        {
            return false;
        }
    }
    #endregion
}
