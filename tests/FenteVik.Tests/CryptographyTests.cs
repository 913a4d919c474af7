using System.Text;
using Org.BouncyCastle.Crypto;
using QuadaRio.Utils;
using Xunit;

namespace FenteVik.Tests
{
    // The client-side encryption that sending (J11) and downloading (J15) at level 3 and above rest on.
    [Collection("host")] // after the fixture has set %APPDATA%, where the add-in's log starts on first use
    public class CryptographyTests
    {
        [Fact]
        public void PrivateKeyWrappedWithSecuPassOpensOnlyWithThatSecuPass()
        {
            byte[] salt = CryptographyUtils.Aes.GenerateSalt();
            AsymmetricCipherKeyPair pair = CryptographyUtils.Rsa.GenerateRandomKeyPair();
            string pem = CryptographyUtils.Rsa.GetPrivateKey(pair);
            string wrapped = CryptographyUtils.Aes.EncryptPrivateKeyWithCBCPKCS7Padding(pem, CryptographyUtils.Aes.DeriveKeyUsingPBKDF2SHA1("right pass", salt), salt);

            byte[] opened = CryptographyUtils.Aes.DecryptPrivateKeyWithCBCPKCS7Padding(CryptographyUtils.Aes.DeriveKeyUsingPBKDF2SHA1("right pass", salt), wrapped);
            Assert.Equal(pem, Encoding.UTF8.GetString(opened));
            Assert.ThrowsAny<InvalidCipherTextException>(() => CryptographyUtils.Aes.DecryptPrivateKeyWithCBCPKCS7Padding(CryptographyUtils.Aes.DeriveKeyUsingPBKDF2SHA1("wrong pass", salt), wrapped));
        }

        [Fact]
        public void FileSegmentEncryptedWithTheMailKeyDecryptsOnlyWithIt()
        {
            byte[] key = CryptographyUtils.Aes.GenerateRandomKey(), segment = new byte[1000];
            new System.Random(1).NextBytes(segment);
            byte[] encrypted = CryptographyUtils.Aes.EncryptWithCBCPKCS7Padding(segment, key);
            Assert.Equal(1024, encrypted.Length); // IV and padding: the download side decrypts segment by segment
            Assert.Equal(segment, CryptographyUtils.Aes.DecryptWithCBCPKCS7Padding(key, encrypted));
            Assert.ThrowsAny<System.Exception>(() => Assert.Equal(segment, CryptographyUtils.Aes.DecryptWithCBCPKCS7Padding(CryptographyUtils.Aes.GenerateRandomKey(), encrypted)));
        }
    }
}
