using System.Collections.Generic;
using System.Linq;

namespace Twitch.Common
{
    /// <summary>Splits a list into chunks of at most the given size, in order.</summary>
    public static class Batching
    {
        public static IEnumerable<string[]> Chunk(List<string> items, int size) => items.Chunk(size);
    }
}
