/*
 * Builds random strings of a requested length by drawing each character independently and
 * uniformly from a fixed alphabet with the cryptographic RandomNumberGenerator.
 */
using System.Linq;
using System.Security.Cryptography;

namespace App.Kvm
{
    class RandomStringGenerator
    {
        private RandomStringGenerator() { }

        public static string GenerateAlphanumeric(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

            // Repeat yields the alphabet once per character position, so length 0 gives an empty
            // string and a negative length throws.
            return new string(Enumerable.Repeat(chars, length).Select(s => s[RandomNumberGenerator.GetInt32(s.Length)]).ToArray());
        }

        public static string GenerateDigits(int length)
        {
            const string chars = "0123456789";

            return new string(Enumerable.Repeat(chars, length).Select(s => s[RandomNumberGenerator.GetInt32(0, s.Length)]).ToArray());
        }
    }
}
