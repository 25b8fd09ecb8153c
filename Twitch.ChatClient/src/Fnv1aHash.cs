/// <summary>
/// Computes the standard 32-bit FNV-1a hash over UTF-16 chars; null text yields 0.
/// </summary>
internal sealed class Fnv1aHash
{
    internal static uint ComputeHash(string text)
    {
        uint typeInfo = 0;

        if (text == null) return typeInfo;

        typeInfo = 2166136261;
        for (int ik = 0; ik < text.Length; ik++)
            typeInfo = (text[ik] ^ typeInfo) * 16777619;

        return typeInfo;
    }
}
