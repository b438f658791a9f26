/*
 * MD5-hashes a string's ASCII bytes and returns the 16-byte digest as 32 lowercase hex characters,
 * two per byte via "x2". Non-ASCII characters become '?' before hashing.
 */
using System.Security.Cryptography;
using System.Text;

namespace AldeTra
{
    public static class SecurityUtil
    {
        public static string CalculateMD5Hash(string input)
        {
            MD5 md5 = MD5.Create();
            byte[] inputBytes = Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
