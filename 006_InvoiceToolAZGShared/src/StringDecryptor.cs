// Stand-in for the obfuscator's string decryptor (used by f.cs and AZGLManager): the build's hidden texts are not in
// the repository and are not decoded. Every id gives the same fixed, non-empty placeholder, so that no licence
// check that looks for a decrypted marker can pass on it.
internal static class StringDecryptor
{
    public static string Decrypt(int id) => "hidden_text";
}
