/*
 * Computes a 32-bit FNV-1a hash of a string, mixing in each UTF-16 char rather than bytes; a null
 * key hashes to 0.
 */
using Serilog;

internal sealed class Fnv1aHasher
{
    internal static uint ComputeHash(string key)
    {
        unchecked
        {
            uint hash = 0;
            if (key != null)
            {
                hash = 2166136261;
                for (int i = 0; i < key.Length; ++i)
                {
                    hash = (key[i] ^ hash) * 16777619;
                }
            }

            return hash;
        }
    }
}
