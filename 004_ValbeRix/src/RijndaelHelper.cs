using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ValbeRix
{
    /// <summary>
    /// Encrypts texts that the logs must not show in plain (addresses, folder names).
    /// </summary>
    public static class RijndaelHelper
    {
        private static readonly byte[] _key = Encoding.ASCII.GetBytes("V4lb3R1x-L0g-K3y-32-bytes-long!!");
        private static readonly byte[] _iv = Encoding.ASCII.GetBytes("V4lb3R1x-L0g-IV!");

        public static string Encrypt(string text)
        {
            using (var rijndael = Rijndael.Create())
            using (var output = new MemoryStream())
            {
                using (var crypto = new CryptoStream(output, rijndael.CreateEncryptor(_key, _iv), CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(text ?? "");
                    crypto.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Writes the bytes encrypted to the stream (the contact backups: gzip, then this). The
        /// stream is left open.
        /// </summary>
        public static void EncryptBytesToStream(byte[] data, Stream output)
        {
            using (var rijndael = Rijndael.Create())
            using (var encryptor = rijndael.CreateEncryptor(_key, _iv))
            {
                byte[] encrypted = encryptor.TransformFinalBlock(data ?? new byte[0], 0, data == null ? 0 : data.Length);
                output.Write(encrypted, 0, encrypted.Length);
            }
        }

        /// <summary>
        /// Reads what EncryptBytesToStream wrote from input to its end and writes it decrypted to
        /// output. Both streams are left open.
        /// </summary>
        public static void Decrypt(Stream input, Stream output)
        {
            using (var rijndael = Rijndael.Create())
            using (var decryptor = rijndael.CreateDecryptor(_key, _iv))
            using (var encrypted = new MemoryStream())
            {
                input.CopyTo(encrypted);
                byte[] data = decryptor.TransformFinalBlock(encrypted.ToArray(), 0, (int)encrypted.Length);
                output.Write(data, 0, data.Length);
            }
        }
    }
}
