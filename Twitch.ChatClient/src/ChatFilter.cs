/*
 * JSON model whose single integer setting is serialized under "duration".
 */
using Newtonsoft.Json;

public class ChatFilter : BaseModel
{
    private int duration;

    [JsonProperty("duration")]
    public int Duration { get { return duration; } set { duration = value; } }
}
