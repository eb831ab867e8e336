/*
 * Sets the Rebex license key once per process, decrypting it from a hex string on first use.
 */
using Decryption;
using Rebex;

namespace MelroLia;

public static class RebexLicenseHelper
{
    private static bool licenseWasSet = false;
    private static readonly object locker = new object();

    public static void EnsureLicenseSet()
    {
        // Fast path without locking; the second check inside the lock stops racing threads from
        // setting the key twice.
        if (licenseWasSet)
        {
            return;
        }

        lock (locker)
        {
            if (licenseWasSet)
            {
                return;
            }
            try
            {
                Licensing.Key = Cryptography.DecryptFromByteArray(Cryptography.GetBytesFromHexString("<ENCRYPTED_LICENSE_KEY_HEX>"), "<LICENSE_DECRYPTION_PASSPHRASE>");
            }
            catch (FormatException)
            {
                // the encrypted key is a placeholder (not in the repository); the Rebex stand-in needs none
            }
            // Also set after a FormatException, so decryption is not tried again.
            licenseWasSet = true;
        }
    }
}
