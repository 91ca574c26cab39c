/*
 * Encrypts and decrypts byte arrays with AES under one key fixed at construction. Encrypt puts a
 * new IV ahead of the cipher text, and Decrypt reads that IV back from the front, so Decrypt
 * expects exactly the layout Encrypt produces. Certificate is always null and EncryptFor always
 * throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for the client's PKCS #7 service (ICryptography): encrypts and decrypts with an AES key held in memory
    /// (the IV goes before the cipher text). There is no user certificate here; encrypting for another user is not served.
    /// </summary>
    public class InMemoryCryptography : ICryptography
    {
        private readonly byte[] key;

        public InMemoryCryptography(byte[] key = null)
        {
            // With no key given, a key generated by a new Aes instance is used, so only this
            // instance can decrypt what it encrypted.
            if (key == null)
            {
                using (var aes = Aes.Create()) key = aes.Key;
            }
            this.key = key;
        }

        public X509Certificate2 Certificate { get { return null; } }

        public bool CheckPrivateKeyAccessibility(X509Certificate2 certificate)
        {
            return certificate != null && certificate.HasPrivateKey;
        }

        public byte[] Encrypt(byte[] bytes)
        {
            using (var aes = Aes.Create())
            using (var output = new MemoryStream())
            {
                aes.Key = key;
                // The IV is written unencrypted so that Decrypt can recover it.
                output.Write(aes.IV, 0, aes.IV.Length);
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    crypto.Write(bytes, 0, bytes.Length);
                // The CryptoStream is disposed before this line, which flushes the final padded
                // block; ToArray still works on the closed MemoryStream.
                return output.ToArray();
            }
        }

        public byte[] Decrypt(byte[] bytes)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                // BlockSize is in bits (128 for AES), so the IV is the first 16 bytes and the
                // cipher text is the remaining bytes.Length - 16. Input shorter than 16 bytes
                // makes Array.Copy throw.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(bytes, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                    return decryptor.TransformFinalBlock(bytes, iv.Length, bytes.Length - iv.Length);
            }
        }

        public byte[] EncryptFor(byte[] bytes, UserInfo user)
        {
            throw new NotSupportedException("No other users' certificates in the stand-in.");
        }
    }
}
