using System.Security.Cryptography;
using System.Text;

namespace BrataRen.Framework
{
    public static class MD5Tool
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes of the input, as 32 lowercase hex digits.
        /// </summary>
        public static string CalculateMD5Hash(string i_input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(i_input));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
