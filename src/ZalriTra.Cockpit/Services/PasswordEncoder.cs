/*
 * Encodes and decodes stored passwords through one shared SimpleEncryptor instance, so Decode
 * reverses Encode.
 */
using ZalriTra.Cockpit.Utils;

namespace ZalriTra.Cockpit.Services
{
    // 本格的に暗号化する必要が出てきたら書き換える
    // あくまでクリアテキストだとみえないようにするだけ
    class PasswordEncoder
    {
        static SimpleEncryptor Encryptor = new SimpleEncryptor();

        internal static string Encode(string s)
        {
            return Encryptor.Encrypt(s);
        }

        internal static string Decode(string s)
        {
            return Encryptor.Decrypt(s);
        }
    }
}
