using Newtonsoft.Json;

/// <summary>A Helix reply whose "data" is read as T.</summary>
public class PagedResponse<T>
{
    [JsonProperty("data")]
    public T Data { get; set; }

    [JsonProperty("total")]
    public int? Total { get; set; }
}
