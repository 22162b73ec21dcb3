/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, producing and consuming Base64 text.
 * Both methods derive the cipher key from the passphrase with Rfc2898DeriveBytes and use the ASCII
 * bytes of the key argument as the initialization vector. Decrypting therefore needs the same
 * passphrase and key string that were used to encrypt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WelvaFen.Helpers
{
    public static class StringCipher
    {
        // This constant is used to determine the keysize of the encryption algorithm in bits.
        // We divide this by 8 within the code below to get the equivalent number of bytes.
        private const int Keysize = 256;
        /// <summary>
        /// Keysize 256 / 8 gives a 32-byte key. The IV must match RijndaelManaged's default 128-bit
        /// block, so the key string must yield 16 bytes, or creating the encryptor throws.
        /// </summary>
        public static string Encrypt(string plainText, string passPhrase, string key)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            using (var password = new Rfc2898DeriveBytes(passPhrase, null))
            {
                byte[] keyBytes = password.GetBytes(Keysize/8);
                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, GetVectorBytes(key)))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                // This writes the final padded block into the memory stream;
                                // reading the array before this call would leave that block out.
                                cryptoStream.FlushFinalBlock();
                                byte[] cipherTextBytes = memoryStream.ToArray();
                                return Convert.ToBase64String(cipherTextBytes);
                            }
                        }
                    }
                }
            }
        }

        public static string Decrypt(string cipherText, string passPhrase, string key)
        {
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            using (var password = new Rfc2898DeriveBytes(passPhrase, null))
            {
                byte[] keyBytes = password.GetBytes(Keysize/8);
                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, GetVectorBytes(key)))
                    {
                        using (var memoryStream = new MemoryStream(cipherTextBytes))
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                // The plaintext is never longer than the ciphertext, so this
                                // buffer is large enough. The returned count excludes the unused
                                // tail left by removed padding.
                                byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                                int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ASCII gives one byte per character, so a 16-character key becomes a 16-byte IV.
        /// </summary>
        private static byte[] GetVectorBytes(string key)
        {
            return Encoding.ASCII.GetBytes(key);
        }
    }
}
