using System.Text;
using Org.BouncyCastle.Crypto;
using QuadaRio.Utils;
using Xunit;

namespace FenteVik.Tests
{
    // The client-side encryption that sending (J11) and downloading (J15) at level 3 and above rest on.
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
    }
}
