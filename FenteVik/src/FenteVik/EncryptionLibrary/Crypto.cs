using System;
using System.Security.Cryptography;
using System.Text;

namespace EncryptionLibrary
{
    /// <summary>
    /// Protects stored secrets (passwords, session cookies) with the Windows user's data protection key
    /// (DPAPI, current user). The shared secret stored beside the value is only additional entropy, so the
    /// file alone does not give the value back; the result is base64 of the protected bytes.
    /// </summary>
    public static class Crypto
    {
        public static string EncryptStringAes(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(nameof(plainText));
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException(nameof(sharedSecret));

            byte[] cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), Encoding.UTF8.GetBytes(sharedSecret), DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(cipher);
        }

        /// <summary>
        /// Throws FormatException or CryptographicException when the text is not a value made by
        /// EncryptStringAes for this user with the same secret.
        /// </summary>
        public static string DecryptStringAes(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException(nameof(cipherText));
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException(nameof(sharedSecret));

            byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(cipherText), Encoding.UTF8.GetBytes(sharedSecret), DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(plain);
        }

        /// <summary>
        /// A new random secret (32 random bytes, base64), stored beside the value as its entropy.
        /// </summary>
        public static string GenerateRandomString()
        {
            return Convert.ToBase64String(RandomBytes(32));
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
