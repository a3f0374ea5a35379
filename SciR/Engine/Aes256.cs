using System;
using System.Security.Cryptography;
using System.Text;

namespace ScirEngine
{
    /// <summary>
    /// AES-256 (CBC, PKCS7) for the customer's License: base64 of a 16-byte IV followed by the ciphertext.
    /// </summary>
    public class Aes256 : IDisposable
    {
        internal static readonly byte[] Key = Encoding.ASCII.GetBytes("SciR-License-Key-32-bytes-long!!");

        private readonly Aes aes = Aes.Create();

        public string Decrip(string base64License)
        {
            byte[] data = Convert.FromBase64String(base64License);
            byte[] iv = new byte[16];
            Array.Copy(data, iv, 16);
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Key, iv))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
            }
        }

        public void Dispose()
        {
            aes.Dispose();
        }
    }
}
