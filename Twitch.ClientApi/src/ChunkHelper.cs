using System.Collections.Generic;
using System.Linq;

/// <summary>Splits a list into batches (TwitchApiClient.Emotes's emote look-up).</summary>
public static class ChunkHelper
{
    public static IEnumerable<IEnumerable<T>> Chunks<T>(IEnumerable<T> items, int size) => items.Chunk(size);
}
