using System;
using System.Security.Cryptography;
using System.Text;

namespace Briradex.DynamicRetail.Signature
{
    /// <summary>
    /// Encodings of the RKSV Belegdaten: JWS compact serialization (ES256), BASE64-URL, BASE32 and
    /// the helper values Verkettungswert and AES-256-ICM.
    /// </summary>
    internal static class Jws
    {
        /// <summary>BASE64-URL of {"alg":"ES256"}.</summary>
        public const string Header = "eyJhbGciOiJFUzI1NiJ9";

        public static string Base64UrlEncode(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static byte[] Base64UrlDecode(string text)
        {
            string s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }

        public static string Base32Encode(byte[] data)
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            StringBuilder sb = new StringBuilder();
            int buffer = 0, bits = 0;
            foreach (byte b in data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    sb.Append(alphabet[(buffer >> (bits - 5)) & 31]);
                    bits -= 5;
                }
            }
            if (bits > 0)
                sb.Append(alphabet[(buffer << (5 - bits)) & 31]);
            while (sb.Length % 8 != 0)
                sb.Append('=');
            return sb.ToString();
        }

        /// <summary>
        /// Splits the JWS compact serialization into Signatureingabe, payload (maschinenlesbarer
        /// Code) and Signaturwert.
        /// </summary>
        public static string Split(string jws, out string payload, out byte[] signatur)
        {
            string[] teile = (jws ?? "").Trim().Split('.');
            if (teile.Length != 3 || teile[0] != Header)
                throw new FormatException("Der Beleg ist keine JWS-Kompaktdarstellung mit ES256.");
            payload = Encoding.UTF8.GetString(Base64UrlDecode(teile[1]));
            signatur = Base64UrlDecode(teile[2]);
            return teile[0] + "." + teile[1];
        }

        /// <summary>
        /// Splits the maschinenlesbarer Code into its 13 fields (field 0 is empty, field 1 "R1-ATx").
        /// </summary>
        public static string[] GetFelder(string payload)
        {
            string[] felder = payload.Split('_');
            if (felder.Length != 13 || felder[0] != "" || !felder[1].StartsWith("R1-", StringComparison.Ordinal))
                throw new FormatException("Der maschinenlesbare Code des Belegs ist ungültig.");
            return felder;
        }

        /// <summary>
        /// Verkettungswert: the first 8 bytes of the SHA-256 hash, BASE64 encoded.
        /// </summary>
        public static string CalcVerkettungswert(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return Convert.ToBase64String(hash, 0, 8);
            }
        }

        /// <summary>
        /// AES-256 in ICM mode: the IV is the first 16 bytes of SHA-256(Kassen-ID + Belegnummer).
        /// Encryption and decryption are the same operation.
        /// </summary>
        public static byte[] AesIcm(byte[] key, string kassenId, string belegNummer, byte[] daten)
        {
            byte[] iv = new byte[16];
            using (SHA256 sha = SHA256.Create())
                Array.Copy(sha.ComputeHash(Encoding.UTF8.GetBytes(kassenId + belegNummer)), iv, 16);
            using (AesManaged aes = new AesManaged { Mode = CipherMode.ECB, Padding = PaddingMode.None, KeySize = 256, Key = key })
            using (ICryptoTransform enc = aes.CreateEncryptor())
            {
                byte[] strom = enc.TransformFinalBlock(iv, 0, 16);
                byte[] ergebnis = new byte[daten.Length];
                for (int i = 0; i < daten.Length; i++)
                    ergebnis[i] = (byte)(daten[i] ^ strom[i]);
                return ergebnis;
            }
        }

        public static byte[] DecodeAesSchluessel(string base64AesKey)
        {
            byte[] key;
            try { key = Convert.FromBase64String(base64AesKey ?? ""); }
            catch (FormatException) { key = null; }
            if (key == null || key.Length != 32)
                throw new ArgumentException("Der AES-Schlüssel muss 32 Bytes in BASE64 umfassen.");
            return key;
        }
    }
}
