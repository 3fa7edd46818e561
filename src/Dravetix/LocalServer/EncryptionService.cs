/*
 * Encrypts and decrypts byte arrays with AES in CBC mode under one key fixed for the process;
 * Encrypt writes a fresh random IV followed by the ciphertext, and Decrypt splits that layout
 * apart again.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// Encrypts the save files with AES; each file starts with its own random IV.
    /// </summary>
    public class EncryptionService
    {
        public static EncryptionService Instance { get { return Nested.instance; } }

        private readonly byte[] key;

        private EncryptionService()
        {
            using (var sha = SHA256.Create())
            {
                // SHA-256 yields 32 bytes, so the key is AES-256 and the same on every run, which
                // lets files written earlier still decrypt.
                key = sha.ComputeHash(Encoding.UTF8.GetBytes("Dravetix.LocalServer.SaveKey"));
            }
        }

        public byte[] Encrypt(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    // EncryptCbc pads with PKCS7 by default, so 20 bytes of data become 32 bytes
                    // of cipher, 48 bytes in all with the IV.
                    var cipher = aes.EncryptCbc(data, aes.IV);
                    output.Write(cipher, 0, cipher.Length);
                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Throws CryptographicException when the data was not written by Encrypt.
        /// </summary>
        public byte[] Decrypt(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                // BlockSize is 128 bits, so the IV is the first 16 bytes and the rest is taken as
                // the cipher.
                var iv = new byte[aes.BlockSize / 8];
                if (data.Length < iv.Length)
                {
                    throw new CryptographicException("Data too short.");
                }
                System.Array.Copy(data, iv, iv.Length);
                var cipher = new byte[data.Length - iv.Length];
                System.Array.Copy(data, iv.Length, cipher, 0, cipher.Length);
                return aes.DecryptCbc(cipher, iv);
            }
        }

        class Nested
        {
            internal static readonly EncryptionService instance = new EncryptionService();
        }
    }
}
