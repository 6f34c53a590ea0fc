/*
 * Computes a 32-bit FNV-1a hash of a string; null gives 0.
 */
namespace ClusterHost
{
    internal sealed class Fnv1aHasher
    {
        internal static uint ComputeHash(string message)
        {
            uint hash;
            if (message != null)
            {
                hash = 2166136261U;
                int index = 0;
                while (index < message.Length)
                {
                    // XORs in each UTF-16 char, then multiplies, wrapping mod 2^32. An empty
                    // string keeps the starting value.
                    hash = (message[index] ^ hash) * 16777619U;
                    index++;
                }
            }
            else
            {
                hash = 0U;
            }
            return hash;
        }
    }
}
