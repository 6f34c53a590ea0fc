/*
 * Hashes the UTF-8 bytes of a string with SHA-256 and returns the digest as 64 lowercase hex
 * characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace App.Kvm
{
    class HashUtils
    {
        public static string ComputeSha256Hex(string input)
        {
            var builder = new StringBuilder();

            using (SHA256 sha256 = SHA256.Create())
            {
                Encoding encoding = Encoding.UTF8;
                byte[] hash = sha256.ComputeHash(encoding.GetBytes(input));

                // Each of the 32 digest bytes becomes exactly two digits, so 0x0a gives "0a".
                foreach (byte b in hash)
                    builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }
    }
}
