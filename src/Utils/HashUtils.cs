/*
 * Computes the MD5 digest of a string's UTF-8 bytes and returns it as 32 lowercase hex characters,
 * two per digest byte.
 */
using System.Text;
using System.Security.Cryptography;

namespace Scripts.Utils
{
    public class HashUtils
    {
        public static string GetMd5Hash(string input)
        {
            using(MD5 md5Hash = MD5.Create())
            {
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

                var stringBuilder = new StringBuilder();

                for (int i = 0; i < data.Length; i++) {
                    // x2 keeps leading zeros, so byte 0x0A gives 0a.
                    stringBuilder.Append(data[i].ToString("x2"));
                }

                return stringBuilder.ToString();
            }
        }
    }
}
