/*
 * String helpers used across the framework: CalculateMD5Hash gives the MD5 of the string's UTF-8
 * bytes as 32 upper-case hex digits.
 */
using System.Security.Cryptography;
using System.Text;

namespace Core.Utils
{
    public static class StringExtensions
    {
        public static string CalculateMD5Hash(this string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            StringBuilder builder = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
                builder.Append(b.ToString("X2"));
            return builder.ToString();
        }
    }
}
