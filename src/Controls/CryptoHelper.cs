using System.Security.Cryptography;
using System.Text;

namespace Controls
{
    // The hash the machine id and the licence key are made from: MD5 of the UTF-8 text, as lower-case hex.
    static class CryptoHelper
    {
        /// <summary>
        /// The result is always 32 characters: two hex digits for each of the 16 digest bytes.
        /// </summary>
        public static string ot(string value) {
            using (MD5 md5 = MD5.Create()) {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value));
                StringBuilder builder = new StringBuilder();
                foreach (byte part in hash)
                    builder.Append(part.ToString("x2"));

                return builder.ToString();
            }
        }
    }
}
