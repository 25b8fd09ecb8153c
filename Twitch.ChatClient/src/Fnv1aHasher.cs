/// <summary>
/// FNV-1a hash over a string's UTF-16 chars: it starts at the offset basis, then XORs each char and
/// multiplies by the prime. Null input returns 0.
/// </summary>
internal sealed class Fnv1aHasher
{
    internal static uint ComputeFnv1aHash(string text)
    {
        uint hash = default(uint);
        if (text != null)
        {
            hash = 2166136261;
            int index;
            for (index = 0; index < text.Length; index ++)
            {
                hash = (text[index] ^ hash) * 16777619;
            }

        }

        return hash;
    }
}
