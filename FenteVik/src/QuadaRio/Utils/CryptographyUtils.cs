using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QuadaRio.Utils
{
    /// <summary>
    /// Utilities class for cryptography utilities implementing the Crypto Api and BouncyCastle library.
    /// </summary>
    public static class CryptographyUtils
    {
        /// <summary>
        /// Ciphertext layout used throughout: a 16-byte IV followed by the AES/CBC/PKCS7 output.
        /// </summary>
        public static class Aes
        {
            /// <summary>
            /// Number of iterations to use using PBKDF2
            /// </summary>
            public static readonly int NumberOfPBKDF2Iterations = 10000;
            /// <summary>
            /// Size in bits of the key to derive when deriving a key.
            /// </summary>
            public static readonly int DerivedKeyLengthInBitForPBKDF2 = 256;   

            /// <summary>
            /// Tag to be used when the private key is created with secuPass v2.
            /// </summary>
            public static readonly string SECUPASS_V2_TAG = "{SecuPass_v2}";
            /// <summary>
            /// Length of the initial vector.
            /// </summary>
            public static readonly int IV_LENGTH = 16;

            /// <summary>
            /// Encrypts the message using messageKey. Message is encoded to bytes with UTF8 format
            /// </summary>
            /// <param name="message">Message that will be encrypted</param>
            /// <param name="messageKey">Message key</param>
            /// <returns>Encrypted message.</returns>
            public static string EncryptMessageWithCBCPKCS7Padding(string message, byte[] messageKey)
            {
                // Output is Base64 of IV plus ciphertext. For example, a 5-byte message pads to 16
                // bytes, plus a 16-byte IV makes 32 bytes, which is 44 Base64 characters.
                return Convert.ToBase64String(EncryptWithCBCPKCS7Padding(Encoding.UTF8.GetBytes(message), messageKey));
            }

            /// <summary>
            /// Derives a key using PBKDF2/SHA1
            /// </summary>
            /// <param name="password">Password to use.</param>
            /// <param name="salt">Salt used to generate de key</param>
            /// <returns>Derived key</returns>
            public static byte[] DeriveKeyUsingPBKDF2SHA1(string password, byte[] salt)
            {
                // The password is hex-encoded from UTF-8 before derivation, so "ab" is fed in as
                // "6162". Any peer must do the same to derive the same key.
                string hexPasswordString = ByteArrayToHexString(Encoding.UTF8.GetBytes(password));
                // This generator uses its default digest, which is SHA-1 as the method name
                // states. 10000 iterations and a 256-bit output give a 32-byte key.
                Pkcs5S2ParametersGenerator pbkdf2Generator = new Pkcs5S2ParametersGenerator();
                // password: key, salt: does not need to be secret, iteration count: 10000, key length: 256 bits and then divided by 8

                pbkdf2Generator.Init(
                  PbeParametersGenerator.Pkcs5PasswordToBytes(hexPasswordString.ToCharArray()),
                  salt,
                  NumberOfPBKDF2Iterations);

                // if we want to use a different key length just change the 256 value.
                return ((KeyParameter)(pbkdf2Generator.GenerateDerivedMacParameters(DerivedKeyLengthInBitForPBKDF2))).GetKey();
            }

            /// <summary>
            /// Encrypts the data using AES/CBC/PKCS7Padding and the message key
            /// </summary>
            /// <param name="data">Data to be encrypted.</param>
            /// <param name="key">Key to use to encrypt data with AES/CBC/PKCS7Padding</param>
            /// <returns>Encrypted data.</returns>
            public static byte[] EncryptWithCBCPKCS7Padding(byte[] data, byte[] key)
            {
                IBufferedCipher cipher = CipherUtilities.GetCipher("AES/CBC/PKCS7Padding");

                // A fresh IV on every call means equal plaintexts encrypt to different outputs.
                // That is why the IV must travel with the data.
                byte[] iv = GenerateRandomIV();

                // The AES engine accepts only 16, 24 or 32-byte keys. Any other length throws
                // here.
                cipher.Init(true, new ParametersWithIV(ParameterUtilities.CreateKeyParameter("AES", key), iv));

                byte[] encryptedData = cipher.DoFinal(data);
                // PKCS7 always adds 1 to 16 bytes. A 16-byte input gives 32 bytes of ciphertext
                // and 48 bytes in total.
                byte[] ivAndEncryptedData = new byte[encryptedData.Length + IV_LENGTH];

                //AES ivParameterSpec IV is always 16 bytes: https://stackoverflow.com/a/38253917/12637984

                // We save at the beginning of the encrypted data the IV used to encrypt it. This is interoperable with Java
                Array.Copy(iv, ivAndEncryptedData, IV_LENGTH);
                // The ciphertext goes right after the IV, which is the layout
                // DecryptWithCBCPKCS7Padding reads back.
                Array.Copy(encryptedData, 0, ivAndEncryptedData, IV_LENGTH, encryptedData.Length);

                return ivAndEncryptedData;
            }

            /// <summary>
            /// Decrypts the message
            /// </summary>
            /// <param name="messageKey">The encryptionKeyBytes</param>
            /// <param name="message">The encryptedText</param>
            /// <returns>The decrypted text</returns>
            public static string DecryptMessageWithCBCPKCS7Padding(byte[] messageKey, string message)
            {
                // Input that is not valid Base64 throws FormatException before any decryption.
                byte[] encryptedData = Convert.FromBase64String(message);
                byte[] decryptedData = DecryptWithCBCPKCS7Padding(messageKey, encryptedData);

                return Encoding.UTF8.GetString(decryptedData);
            }

            /// <summary>
            /// Decrypts the data given. Assumes that this data was encrypted using AES/CBC/PKCS7Padding and with the first 16 bytes (IV_LENGTH) as the IV.
            /// </summary>
            /// <param name="key">secuAESKey. Key to use to decrypt.</param>
            /// <param name="ivAndEncryptedData">Encrypted data. The frist 16 bytes will be used as the IV to decrypt with AES/CBC/PKCS7Padding.</param>
            /// <returns>Decrypted data.</returns>
            public static byte[] DecryptWithCBCPKCS7Padding(byte[] key, byte[] ivAndEncryptedData)
            {
                IBufferedCipher cipher = CipherUtilities.GetCipher("AES/CBC/PKCS7Padding");

                // First 16 bytes of the data received are used as IV
                byte[] iv = new byte[IV_LENGTH];
                // Input shorter than 16 bytes makes this copy throw.
                Array.Copy(ivAndEncryptedData, iv, IV_LENGTH);

                // Encrypted data starts at position 16
                byte[] encryptedData = new byte[ivAndEncryptedData.Length - IV_LENGTH];
                Array.Copy(ivAndEncryptedData, IV_LENGTH, encryptedData, 0, encryptedData.Length);

                cipher.Init(false, new ParametersWithIV(ParameterUtilities.CreateKeyParameter("AES", key), iv));

                // A wrong key usually fails the padding check and throws
                // InvalidCipherTextException, but it is not guaranteed to; the padding can
                // occasionally look valid and return garbage.
                return cipher.DoFinal(encryptedData);
            }        

            /// <summary>
            /// Encrypts the private key the same way the SecuPass 2.0 client does. Method is compatible with the SecuPass 2.0 Client.
            /// </summary>
            /// <param name="privateKey">PEM encoded private string</param>
            /// <param name="secuAESKeyBytes">User's SecuPass DH-Key</param>
            /// <param name="salt">Random salt used to encrypt the key</param>
            /// <returns>SecuPass v2.0 tag followed by the hex encoded encrypted key</returns>
            public static string EncryptPrivateKeyWithCBCPKCS7Padding(string privateKey, byte[] secuAESKeyBytes, byte[] salt)
            {      
                // Encoding to hex and then decoding again hands the cipher the plain UTF-8 bytes
                // of the key.
                string privateKeyHex = ByteArrayToHexString(Encoding.UTF8.GetBytes(privateKey));

                byte[] encryptedPrivateKey;

                // Final form is the v2 tag followed by lowercase hex of IV plus ciphertext.
                encryptedPrivateKey = EncryptWithCBCPKCS7Padding(HexStringToByteArray(privateKeyHex), secuAESKeyBytes);

                //Returns SecuPass v2.0 tag concatenated with the hex encoded encrypted private key
                return SECUPASS_V2_TAG + ByteArrayToHexString(encryptedPrivateKey);
            }

            /// <summary>
            /// Decrypts the encrypted private key with SecuPass DH Key.
            /// Method is compatible with the SecuPass 2.0 Client.
            /// </summary>
            /// <param name="secuAESKey">User's SecurePass DH Key</param>
            /// <param name="encryptedPrivateKey">Encrypted Key encrypted with SecuPass DH Key generated on SecuPass 1.0 or 2.0</param>
            /// <returns>Private key in PEM encoding.</returns>
            public static byte[] DecryptPrivateKeyWithCBCPKCS7Padding(byte[] secuAESKey, string encryptedPrivateKey)
            {
                //Checks for tags generated on SecuPass 2.0
                if (encryptedPrivateKey.StartsWith(SECUPASS_V2_TAG))
                {
                    // The tag is optional. Untagged input is read as the same hex layout, and only
                    // a leading tag is stripped.
                    encryptedPrivateKey = encryptedPrivateKey.Remove(0, SECUPASS_V2_TAG.Length);
                }

                //Load private key from HEX
                return DecryptWithCBCPKCS7Padding(secuAESKey, HexStringToByteArray(encryptedPrivateKey));
            }

            /// <summary>
            ///  Generates and returns a new randomic key. By default will generate a 128 bit long key.
            /// </summary>
            /// <param name="length">Length of the salt in bits</param>
            /// <returns></returns>
            public static byte[] GenerateSalt(int length = 128)
            {
                // The length is in bits: the default 128 yields 16 bytes.
                return GenerateRandomKey(length);
            }

            /// <summary>
            /// The length is in bits and the key holds (length + 7) / 8 bytes, so the default 256
            /// yields 32 bytes.
            /// </summary>
            public static byte[] GenerateRandomKey(int length = 256)
            {
                CipherKeyGenerator cipherKeyGenerator = new CipherKeyGenerator();
                cipherKeyGenerator.Init(new KeyGenerationParameters(new SecureRandom(), length));
                return cipherKeyGenerator.GenerateKey();
            }

            public static byte[] GenerateRandomIV()
            {
                // Always 16 bytes, matching the IV slice read back during decryption.
                return GenerateRandomBytes(IV_LENGTH);
            }
        }

        /// <summary>
        /// SHA512 hash Prefix followed by the corresponding {} characters
        /// </summary>
        public const string SHA_512_PREFIX = "{SHA-512}";

        public static class Rsa
        {
            /// <summary>
            /// Modulus size in bits.
            /// </summary>
            public static readonly int KEY_SIZE = 2048;

            /// <summary>
            /// A null pair gives an empty string rather than null. GetPublicKey below follows the
            /// same rule.
            /// </summary>
            public static string GetPrivateKey(AsymmetricCipherKeyPair pair)
            {
                string privateKey = "";

                if (pair != null)
                {
                    privateKey = SerializeKeyToPEM(pair.Private);
                }

                return privateKey;
            }

            public static string GetPublicKey(AsymmetricCipherKeyPair pair)
            {
                string publicKey = "";

                if (pair != null)
                {
                    publicKey = SerializeKeyToPEM(pair.Public);
                }

                return publicKey;
            }

            public static AsymmetricCipherKeyPair GenerateRandomKeyPair()
            {
                RsaKeyPairGenerator keyPairGenerator = new RsaKeyPairGenerator();
                // Randomness comes from the platform RandomNumberGenerator through
                // CryptoApiRandomGenerator.
                keyPairGenerator.Init(new KeyGenerationParameters(new SecureRandom(new CryptoApiRandomGenerator()), KEY_SIZE));
                return keyPairGenerator.GenerateKeyPair();
            }


            /// <summary>
            /// Encrypts data using the contacts public key. Using PKCS #1 v1.5 scheme to encrypt data.
            /// </summary>
            /// <param name="data">Data to be encrypted</param>
            /// <param name="publicKeyAsPEM">Public key used to encrypt data.</param>
            /// <returns>Encrypted data</returns>
            public static byte[] EncryptWithPKCS1(byte[] data, string publicKeyAsPEM)
            {
                // The data is Base64-encoded before RSA, and DecryptWithPKCS1 reverses this.
                // PKCS#1 v1.5 with a 2048-bit key takes at most 245 bytes, so raw data can be at
                // most 183 bytes (244 Base64 characters); 184 bytes grows to 248 and is rejected.
                string base64String = Convert.ToBase64String(data);
                data = Encoding.UTF8.GetBytes(base64String);
                Pkcs1Encoding engine = new Pkcs1Encoding(new RsaEngine());

                using (StringReader stringReader = new StringReader(publicKeyAsPEM))
                {
                    object pemObjectPEMReader = new PemReader(stringReader).ReadObject();
                    // The PEM must contain a public key. A private key PEM parses to a key pair,
                    // and this cast then throws.
                    engine.Init(true, (RsaKeyParameters)pemObjectPEMReader);
                }

                return engine.ProcessBlock(data, 0, data.Length);
            }

            /// <summary>
            /// Decrypts data that was encrypted with the RSA of the matching key. Using PKCS #1 v1.5 scheme to decrypt data.
            /// </summary>
            /// <param name="privateKeyAsPEM">PEM encoded private key.</param>
            /// <param name="encryptedData">The message encrypted with the pairing public key</param>
            /// <returns>The decrypted data.</returns>
            public static byte[] DecryptWithPKCS1(string privateKeyAsPEM, byte[] encryptedData)
            {
                Pkcs1Encoding engine = new Pkcs1Encoding(new RsaEngine());
                var keyPairPersonal = ReadFromPEM(privateKeyAsPEM);
                engine.Init(false, keyPairPersonal.Private);

                byte[] data = engine.ProcessBlock(encryptedData, 0, encryptedData.Length);

                // Undoes the Base64 step applied in EncryptWithPKCS1. Without it the caller would
                // get Base64 text instead of the original bytes.
                data = Convert.FromBase64String(Encoding.UTF8.GetString(data));

                return data;
            }

            #region private functions

            /// <summary>
            /// Reads an asymmetric cipher key pair object from a PEM encoded privatekey
            /// </summary>
            /// <param name="privateKeyAsPEM"></param>
            /// <returns></returns>
            public static AsymmetricCipherKeyPair ReadFromPEM(string privateKeyAsPEM)
            {
                try
                {
                    object asymmetricKeyOrCipherKeyPair = null;
                    using (StringReader stringReader = new StringReader(privateKeyAsPEM))
                    {
                        asymmetricKeyOrCipherKeyPair = new PemReader(stringReader).ReadObject();
                    }

                    if (asymmetricKeyOrCipherKeyPair.GetType() == typeof(AsymmetricCipherKeyPair))
                    {
                        return (AsymmetricCipherKeyPair)asymmetricKeyOrCipherKeyPair;
                    }
                    else
                    {
                        // For a PEM that parses to a single key rather than a pair, the text is
                        // parsed again and the public half is rebuilt from the modulus and public
                        // exponent. The PEM must hold an RSA CRT private key, or the cast inside
                        // throws.
                        return AsymmetricCipherKeyPairFromRsaPrivateCrtKeyParameters(privateKeyAsPEM);
                    }
                }
                catch (IOException e)
                {
                    if (IsMalformedRSAKeyDetected(e))
                    {
                        // Replace rewrites both the BEGIN and END labels, so the same body is
                        // parsed under the generic private key label.
                        return AsymmetricCipherKeyPairFromRsaPrivateCrtKeyParameters(privateKeyAsPEM.Replace(RSA_PRIVATE_KEY, PRIVATE_KEY));
                    }
                    else if (IsCorruptedStreamDetected(e))
                    {
                        // Second fallback, used only for this exact PemException message.
                        return UnsafeReadFromPEM(privateKeyAsPEM);
                    }
                    else
                    {
                        // Any other IOException reaches the caller unchanged.
                        throw;
                    }
                }
            }

            /// <summary>
            /// Reads an asymmetric cipher key pair object from a PEM encoded privatekey using RsaPrivateCrtKeyParameters object from BouncyCastle.
            /// </summary>
            /// <param name="privateKeyAsPEM"></param>
            /// <returns></returns>
            private static AsymmetricCipherKeyPair AsymmetricCipherKeyPairFromRsaPrivateCrtKeyParameters(string privateKeyAsPEM)
            {
                using (StringReader stringReader = new StringReader(privateKeyAsPEM))
                {
                    RsaPrivateCrtKeyParameters privateKeyParameters = (RsaPrivateCrtKeyParameters)new PemReader(stringReader).ReadObject();
                    return new AsymmetricCipherKeyPair(new RsaKeyParameters(false, privateKeyParameters.Modulus, privateKeyParameters.PublicExponent), privateKeyParameters);
                }
            }           

            /// <summary>
            /// Sets the ALLOW UNSAFE INTEGER property so that cert if imported when the given encoding is slightly incorrect.
            /// This issue appears when opening certificate exported from c# there is an issue with the .der file.
            /// After generating the .pem format the RSA Modulus can contain an additional character making
            /// cert BouncyCastLe library strictly reject the cert trying to read the PemOpject
            /// </summary>
            /// <param name="privateKeyAsPEM"></param>
            /// <returns></returns>
            private static AsymmetricCipherKeyPair UnsafeReadFromPEM(string privateKeyAsPEM)
            {
                try
                {
                    // The environment variable is process-wide, so other code running at the same
                    // time sees it too. The finally block sets it to "false", not to whatever
                    // value it held before.
                    Environment.SetEnvironmentVariable("Org.BouncyCastle.Asn1.AllowUnsafeInteger", "true");
                    using (StringReader stringReader = new StringReader(privateKeyAsPEM))
                    {
                        return (AsymmetricCipherKeyPair)new PemReader(stringReader).ReadObject();
                    }
                }
                finally
                {
                    Environment.SetEnvironmentVariable("Org.BouncyCastle.Asn1.AllowUnsafeInteger", "false");
                }
            }

            private static bool IsCorruptedStreamDetected(IOException e)
            {
                // Matching depends on the exact exception type and BouncyCastle's message wording.
                return e.GetType() == typeof(PemException) &&
                       e.Message.Contains("failed to construct sequence from byte[]: corrupted stream detected");
            }

            private static bool IsMalformedRSAKeyDetected(IOException e)
            {
                // An exact message match on any IOException type.
                return e.Message.Equals("malformed sequence in RSA private key");
            }

            /// <summary>
            /// PEM encodes a given Key object
            /// from: https://riptutorial.com/csharp/example/30834/rsa-based-asymmetric-key-encryption-decryption
            /// </summary>
            /// <param name="keyParameter">KeyObject to pem encode</param>
            /// <returns></returns>
            private static string SerializeKeyToPEM(AsymmetricKeyParameter keyParameter)
            {
                string returnString = "";

                if (keyParameter != null)
                {
                    using (var stringWriter = new System.IO.StringWriter())
                    {
                        var pemWriter = new PemWriter(stringWriter);
#pragma warning disable CS0618 // This is legacy but required for compatibility with the SOLRIVIK.
                        pemWriter.WriteObject(keyParameter);
#pragma warning restore CS0618
                        // Closing flushes the PEM output before it is read. StringWriter.ToString
                        // still works after the writer is closed.
                        pemWriter.Writer.Close();
                        returnString = stringWriter.ToString();
                    }
                }

                return returnString;
            }
            #endregion
        }

        /// <summary>
        /// Random number generator for Crypto API
        ///
        /// Can be used in lieu of SecureRandom to provide better random data for 
        /// initialisation.
        /// </summary>
        public class CryptoApiRandomGenerator : IRandomGenerator
        {
            /// <summary>
            /// Supplies random bytes to BouncyCastle from the platform RandomNumberGenerator.
            /// </summary>
            private readonly RandomNumberGenerator rndProv;

            public CryptoApiRandomGenerator() : this(RandomNumberGenerator.Create())
            {
            }

            public CryptoApiRandomGenerator(RandomNumberGenerator rng)
            {
                rndProv = rng;
            }

            /// <summary>
            /// Seed material is ignored; the output depends only on rndProv. The long overload
            /// below does the same.
            /// </summary>
            public virtual void AddSeedMaterial(byte[] seed)
            {
            }

            public virtual void AddSeedMaterial(long seed)
            {
            }

            public virtual void NextBytes(byte[] bytes)
            {
                rndProv.GetBytes(bytes);
            }

            public virtual void NextBytes(byte[] bytes, int start, int len)
            {
                if (start < 0)
                    throw new ArgumentException("Start offset cannot be negative", "start");
                if (bytes.Length < (start + len))
                    throw new ArgumentException("Byte array too small for requested offset and length");

                // When the whole array is requested it is filled in place. Otherwise a temporary
                // buffer is copied in; for example, 32 bytes with start 8 and len 16 fills indexes
                // 8 to 23.
                if (bytes.Length == len && start == 0)
                {
                    this.NextBytes(bytes);
                }
                else
                {
                    byte[] tmpBuf = new byte[len];
                    this.NextBytes(tmpBuf);
                    Array.Copy(tmpBuf, 0, bytes, start, len);
                }
            }
        }

        /// <summary>
        /// Encodes the string to be sent to the server.
        /// </summary>
        /// <param name="inputStr">Username + SPACE +  SecuPass + Nonce</param>
        /// <returns>{SHA-512} + Hexadecimal representation of the SHA512</returns>
        public static string CreateSHA512HashString(string inputStr)
        {
            // The result is the 9-character prefix plus 128 hex characters, 137 characters in all.
            byte[] hash = CreateSHA512HashBytes(inputStr);
            return SHA_512_PREFIX + ByteArrayToHexString(hash);
        }

        /// <summary>
        /// Encodes the string to be sent to the server.
        /// </summary>
        /// <param name="inputStr">Username + SPACE +  SecuPass + Nonce</param>
        /// <returns>SHA512 bytes of the input string</returns>
        public static byte[] CreateSHA512HashBytes(string inputStr)
        {
            byte[] hashBytes = null;
            // Hashing UTF-8 bytes gives the same hash for non-ASCII input on every platform. A
            // null input throws here.
            byte[] inputStrBytes = Encoding.UTF8.GetBytes(inputStr);

            using (var sha = SHA512.Create())
            {
                hashBytes = sha.ComputeHash(inputStrBytes);
            }

            return hashBytes;
        }

        /// <summary>
        /// Generates random bytes of the given length using a RNGCryptoServiceProvider
        /// </summary>
        /// <param name="length">Length in bytes of the array to return</param>
        /// <returns>Array of bytes of random</returns>
        public static byte[] GenerateRandomBytes(int length)
        {
            RNGCryptoServiceProvider secureRandomNumberGenerator = new RNGCryptoServiceProvider();
            // Length 0 gives an empty array, and a negative length throws OverflowException.
            byte[] randomBytes = new byte[length];
            secureRandomNumberGenerator.GetBytes(randomBytes);
            return randomBytes;
        }

        /// <summary>
        /// RSA header.
        /// </summary>
        public const string RSA_PRIVATE_KEY = "RSA PRIVATE KEY";
        /// <summary>
        /// Standard private key header
        /// </summary>
        public const string PRIVATE_KEY = "PRIVATE KEY";
        /// <summary>
        /// Transforms a byte array to a hex string
        /// </summary>
        /// <param name="byteArray">Byte to be converted to hex string without prefix</param>
        /// <returns></returns>
        public static string ByteArrayToHexString(byte[] byteArray)
        {
            // BitConverter yields "0A-FF", which becomes "0aff". An empty array gives an empty
            // string.
            return BitConverter.ToString(byteArray).ToLower().Replace("-", "");
        }

        /// <summary>
        /// Converts a hex string to ByteArray.
        /// </summary>
        /// <param name="hex">hex encoded string</param>
        /// <returns></returns>
        public static byte[] HexStringToByteArray(String hex)
        {
            // Either letter case is accepted. An odd length throws on the last Substring, and
            // non-hex characters throw FormatException.
            int numChars = hex.Length;
            byte[] bytes = new byte[numChars / 2];
            for (int i = 0; i < numChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }       
    }
}
