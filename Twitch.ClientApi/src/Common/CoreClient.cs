using System;
using System.Collections.Generic;
using System.Linq;

namespace Common
{
    public static class CoreClient
    {
        public static class MapClient
        {
            /// <summary>The pairs as a query string, "a=1&amp;b=2", each value escaped.</summary>
            public static string MapToString(Dictionary<string, string> values) =>
                string.Join("&", values.Select(pair => pair.Key + "=" + Uri.EscapeDataString(pair.Value ?? "")));
        }
    }
}
