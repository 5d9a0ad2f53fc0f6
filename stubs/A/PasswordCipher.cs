// Stand-in for the maker's framework helper that ciphers stored secrets (passwords in the settings file).
// AES with a fixed key: it keeps secrets out of plain sight in the file; only the round trip matters.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace A
{
    public static class PasswordCipher
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Parking settings secret"));

        /// <summary>Ciphers a text; with <paramref name="salted"/> each call gives another cipher text.</summary>
        public static string A(string plain, bool salted)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = new byte[16];
                if (salted)
                    aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, 16);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plain ?? "");
                        cs.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>Deciphers a text made by <see cref="A(string, bool)"/>.</summary>
        public static string a(string cipher)
        {
            byte[] all = Convert.FromBase64String(cipher);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = new byte[16];
                Array.Copy(all, iv, 16);
                aes.IV = iv;
                using (ICryptoTransform dec = aes.CreateDecryptor())
                {
                    byte[] plain = dec.TransformFinalBlock(all, 16, all.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
