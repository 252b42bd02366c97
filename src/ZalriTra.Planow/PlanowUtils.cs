/*
 * Encodes a string with the named encoding, hashes the bytes with MD5 and returns the 16-byte
 * digest as 32 lowercase hex characters, writing each byte with "x2". A null or empty input is
 * returned unchanged.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ZalriTra.Planow
{
    class PlanowUtils
    {
        internal static string GetCryptString(string str, string encoding)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            byte[] bytes = Encoding.GetEncoding(encoding).GetBytes(str);
            MD5CryptoServiceProvider enc = new MD5CryptoServiceProvider();
            byte[] hash_bytes = enc.ComputeHash(bytes);
            StringBuilder hashValue = new StringBuilder(64);
            for (int i = 0; i < hash_bytes.Length; ++i)
            {
                hashValue.Append(hash_bytes[i].ToString("x2"));
            }
            return hashValue.ToString();
        }

    }
}
