// Stand-in for Decryption.Cryptography of the in-house licence library (not in the repository, not served): the two
// calls the callers make. DecryptFromByteArray is a stand-in: the build's hidden texts (licence-key prefixes, the PDF
// library key) are not in the repository and are not decrypted; every cipher gives the same fixed, non-empty
// placeholder, which no licence check accepts (the PDF engine stand-in checks no key).
namespace Decryption
{
    public static class Cryptography
    {
        public static string DecryptFromByteArray(byte[] cipher, string passphrase) => "hidden_text";

        public static byte[] GetBytesFromHexString(string hex) => Convert.FromHexString(hex);
    }
}
