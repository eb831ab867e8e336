/*
 * Where a password is kept: encrypted config or Windows Credential Manager.
 */
namespace MelroLia
{
    public enum PasswordStorageMode
    {
        EncryptedInConfig,          // default
        WindowsCredentialManager,
    }
}
