/*
 * Encrypts text with a passphrase and reverses it. A 32-byte key is derived from the passphrase
 * and a fresh random salt. The text is then run through Rijndael with a 256-bit block, in CBC mode
 * with PKCS7 padding. Salt, IV and ciphertext travel together as one Base64 string, and Decrypt
 * depends on that exact layout because it recovers the salt and IV by fixed 32-byte offsets.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace MelroLia
{
    public class AESEncryption
    {
		public AESEncryption()
		{
		}

		public static string Encrypt(string plainText, string passPhrase)
		{
			var salt = GenerateRandomBytes();
			var iv = GenerateRandomBytes();
			var plainBytes = Encoding.UTF8.GetBytes(plainText);
			var key = DeriveKey(passPhrase, salt);
			var cipherBytes = Transform(true, key, iv, plainBytes);
			// The output layout is salt (bytes 0–31), IV (bytes 32–63), then ciphertext, which is
			// what Decrypt slices apart.
			return Convert.ToBase64String(salt
				.Concat(iv)
				.Concat(cipherBytes)
				.ToArray());
		}

		public static string Decrypt(string cipherText, string passPhrase)
		{
			var allBytes = System.Convert.FromBase64String(cipherText);
			var salt = allBytes.Take(32).ToArray();
			// The IV is 32 bytes rather than 16 because the engine below uses a 256-bit block, and
			// CBC needs one IV the size of the block.
			var iv = allBytes.Skip(32).Take(32).ToArray();
			var cipherBytes = allBytes.Skip(64).ToArray();
			var key = DeriveKey(passPhrase, salt);
			var plainBytes = Transform(false, key, iv, cipherBytes);
			return Encoding.UTF8.GetString(plainBytes);
		}

		private static byte[] DeriveKey(string passPhrase, byte[] salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(passPhrase,
			salt, 1000, HashAlgorithmName.SHA1, 256 / 8);
		}

		private static byte[] Transform(bool encrypt, byte[] key, byte[] iv, byte[] input)
		{
			// RijndaelEngine(256) fixes the block size at 256 bits, and the key size follows from
			// the 32-byte key passed to Init.
			var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)),
			new Pkcs7Padding());
			cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
			byte[] output = new byte[cipher.GetOutputSize(input.Length)];
			int length = cipher.ProcessBytes(input, 0, input.Length, output, 0);
			// On encryption DoFinal writes the padded last block; on decryption it removes the
			// padding. Because GetOutputSize does not account for padding that decryption will
			// remove, the output array can be longer than the real result, hence the trim below.
			length += cipher.DoFinal(output, length); //Do the final block  

			//Or we can just use the original array, but we need to                                  
			//make sure we only return the results up to outputBytes.Size();  
			if (length != output.Length)
			{
				return output.Take(length).ToArray();
			}
			return output;
		}

		private static byte[] GenerateRandomBytes()
		{
			return RandomNumberGenerator.GetBytes(256 / 8);
		}
	}
}
