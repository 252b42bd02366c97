/*
 * Reversibly transforms text by XOR-ing each UTF-8 byte with one fixed byte and Base64-encoding
 * the result; Decrypt undoes these steps in reverse order.
 */
using System;

namespace ZalriTra.Cockpit.Utils
{
    public class SimpleEncryptor
    {
        public string Encrypt(string plainText)
        {
            byte[] txt = System.Text.Encoding.UTF8.GetBytes(plainText);
            for (int i = 0; i < txt.Length; i++)
            {
                txt[i] = (byte)(txt[i] ^ 0xAA);
            }
            return Convert.ToBase64String(txt);
        }

        public string Decrypt(string cipherText)
        {
            // FromBase64String throws FormatException for input that is not valid Base64, such as
            // text that never went through Encrypt.
            byte[] txt = Convert.FromBase64String(cipherText);
            for (int i = 0; i < txt.Length; i++)
            {
                txt[i] = (byte)(txt[i] ^ 0xAA);
            }
            return System.Text.Encoding.UTF8.GetString(txt);
        }
    }
}
