/*
 * Models a chatter listing: a count plus a dictionary from string keys to lists of names, both
 * filled from JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class ChatterList
{
    /// <summary>
    /// Stored separately and never computed from _chatters, so the two values can disagree.
    /// </summary>
    private int _chatterCount;
    private Dictionary<string, List<string>> _chatters;

    [JsonProperty("chatter_count")]
    public int ChatterCount
    {
        get
        {
            return _chatterCount;
        }
        set
        {
            _chatterCount = value;
        }
    }

    [JsonProperty("chatters")]
    public Dictionary<string, List<string>> Chatters
    {
        get
        {
            return _chatters;
        }
        set
        {
            _chatters = value;
        }
    }
}
