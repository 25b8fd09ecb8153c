using System.Collections.Generic;
using System.Linq;

/// <summary>Batch under the name TwitchApiClient.ChatterGroupsAndVips calls it: Twitch.Common.Batching.Chunk.</summary>
public static class BatchExtensions
{
    public static IEnumerable<string[]> Batch(IEnumerable<string> items, int size) => Twitch.Common.Batching.Chunk(items.ToList(), size);
}
