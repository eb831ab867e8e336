// Stand-in for Decryption.Cryptography of the in-house licence library (not in the repository, not served):
// the two calls the callers make, on System.Security.Cryptography. Cipher layout of this stand-in:
// 16-byte IV followed by AES-256-CBC (PKCS7) data, key = SHA-256 of the passphrase (UTF-8).
using System.Security.Cryptography;
using System.Text;

namespace Decryption
{
    public static class Cryptography
    {
        public static string DecryptFromByteArray(byte[] cipher, string passphrase)
        {
            if (cipher.Length == 0) return string.Empty;
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(passphrase));
            byte[] plain = aes.DecryptCbc(cipher.AsSpan(16), cipher.AsSpan(0, 16));
            return Encoding.UTF8.GetString(plain);
        }

        public static byte[] GetBytesFromHexString(string hex) => Convert.FromHexString(hex);
    }
}
