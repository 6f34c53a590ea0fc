/*
 * Signs a set of name/value pairs with HMAC-SHA512 and makes random 24-character tokens.
 * GenerateHmac turns the pairs into one canonical string and passes it to ComputeHash. Two parties
 * get the same signature only if they build that string the same way from the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Platinum_DirectApi_Sample.Helper
{
    public class HmacGenerator
    {

        /// <summary>
        /// Keys are sorted with the default string comparer, and a key equal to "hmac" in any
        /// letter case is skipped. Example: {SN:"42", E:"x1"} gives "E=x1|SN=42" after TrimEnd
        /// drops the final pipe; TrimEnd also strips pipes that end the last value. An empty
        /// dictionary signs the empty string.
        /// </summary>
        public static string GenerateHmac(string secretKey, Dictionary<string, string> nameValueCollection)
        {
            StringBuilder msg = new StringBuilder();
            foreach (var key in nameValueCollection.Keys.OrderBy(i => i))
            {
                if (key.ToLower() != "hmac")
                {
                    msg.AppendFormat("{0}={1}|", key, nameValueCollection[key]); // Message parameter is key/ value pairs
                }
            }

            string message = msg.ToString().TrimEnd('|');
            return ComputeHash(secretKey, message);
        }

        public static string ComputeHash(string secretKey, string message)
        {
            // The secret is upper-cased before use, so secrets that differ only in letter case
            // sign alike; a null secret throws here.
            byte[] key = Encoding.UTF8.GetBytes(secretKey.ToUpper());
            byte[] messageBytes = Encoding.UTF8.GetBytes(message);
            string token = string.Empty;
            using (HMACSHA512 hmacsha512 = new HMACSHA512(key))
            {
                byte[] hashBytes = hmacsha512.ComputeHash(messageBytes);
                // SHA-512 yields 64 bytes, so the Base64 token is always 88 characters.
                token = Convert.ToBase64String(hashBytes);
            }
            return token;
        }

        public static string MakeRandomString()
        {
            SecureRandom rand = null;
            try
            {
                rand = new SecureRandom();
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < 24; i++)
                {
                    // Next(0, length) returns an index from 0 to length - 1, so each of the 24
                    // picks lands inside the literal; the literal appears again on the next line
                    // and both copies must stay identical.
                    int next = rand.Next(0, "abcdefghijklmnopqrstuvrxyz-+Abx012345%&".Length);
                    builder.Append("abcdefghijklmnopqrstuvrxyz-+Abx012345%&"[next]);
                }
                return builder.ToString();
            }
            finally
            {
                rand.Dispose();
            }

        }
    }
}
