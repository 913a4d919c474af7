using System;
using System.Security.Cryptography;
using System.Text;

namespace EncryptionLibrary
{
    /// <summary>
    /// Protects stored secrets (passwords, session cookies) with AES-256-CBC. The key is derived from
    /// the shared secret with PBKDF2 (SHA-256) and a random salt; the result is base64(salt | IV | ciphertext).
    /// </summary>
    public static class Crypto
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int Iterations = 10000;

        public static string EncryptStringAes(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(nameof(plainText));
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException(nameof(sharedSecret));

            byte[] salt = RandomBytes(SaltSize);
            using (Aes aes = CreateAes(sharedSecret, salt))
            {
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
                byte[] result = new byte[SaltSize + IvSize + cipher.Length];
                Buffer.BlockCopy(salt, 0, result, 0, SaltSize);
                Buffer.BlockCopy(aes.IV, 0, result, SaltSize, IvSize);
                Buffer.BlockCopy(cipher, 0, result, SaltSize + IvSize, cipher.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// Throws FormatException or CryptographicException when the text is not a value made by
        /// EncryptStringAes with the same secret.
        /// </summary>
        public static string DecryptStringAes(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException(nameof(cipherText));
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException(nameof(sharedSecret));

            byte[] data = Convert.FromBase64String(cipherText);
            if (data.Length < SaltSize + IvSize + 16 || (data.Length - SaltSize - IvSize) % 16 != 0)
                throw new CryptographicException("Invalid cipher text.");

            byte[] salt = new byte[SaltSize];
            byte[] iv = new byte[IvSize];
            Buffer.BlockCopy(data, 0, salt, 0, SaltSize);
            Buffer.BlockCopy(data, SaltSize, iv, 0, IvSize);
            using (Aes aes = CreateAes(sharedSecret, salt))
            {
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, SaltSize + IvSize, data.Length - SaltSize - IvSize);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>
        /// A new random secret (32 random bytes, base64) to store beside the value it protects.
        /// </summary>
        public static string GenerateRandomString()
        {
            return Convert.ToBase64String(RandomBytes(32));
        }

        private static Aes CreateAes(string sharedSecret, byte[] salt)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var kdf = new Rfc2898DeriveBytes(sharedSecret, salt, Iterations, HashAlgorithmName.SHA256))
            {
                aes.Key = kdf.GetBytes(32);
            }
            return aes;
        }

        private static byte[] RandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return bytes;
        }
    }
}
