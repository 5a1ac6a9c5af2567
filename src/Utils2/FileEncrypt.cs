/*
 * Encrypts and decrypts a local cache file in place with AES. The key string is hashed into the
 * AES key and IV, so the same key string decrypts what it encrypted.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Utils2
{
    public static class FileEncrypt
    {
        public static void EncryptFile(string path, string key)
        {
            using (Aes aes = Create(key))
            {
                File.WriteAllBytes(path, aes.EncryptCbc(File.ReadAllBytes(path), aes.IV));
            }
        }

        public static void DecryptFile(string path, string key)
        {
            using (Aes aes = Create(key))
            {
                File.WriteAllBytes(path, aes.DecryptCbc(File.ReadAllBytes(path), aes.IV));
            }
        }

        private static Aes Create(string key)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            Aes aes = Aes.Create();
            aes.Key = hash;
            aes.IV = MD5.HashData(hash);
            return aes;
        }
    }
}
