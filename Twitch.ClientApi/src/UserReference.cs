/*
 * Maps a user's id, login name and display name from JSON; the id key is "_id", with a leading
 * underscore.
 */
using Newtonsoft.Json;

public class UserReference
{
    private string _id;
    private string _name;
    private string _displayName;

    /// <summary>
    /// Deserializing a payload that uses "id" instead leaves Id null.
    /// </summary>
    [JsonProperty("_id")]
    public string Id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    [JsonProperty("name")]
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    [JsonProperty("display_name")]
    public string DisplayName
    {
        get
        {
            return _displayName;
        }
        set
        {
            _displayName = value;
        }
    }
}
