using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// One outcome of a prediction event (PredictionEnd picks the winning one by its id).
/// </summary>
public class PredictionOutcome
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("color")]
    public string Color { get; set; }

    [JsonProperty("users")]
    public int Users { get; set; }

    [JsonProperty("channel_points")]
    public int ChannelPoints { get; set; }

    [JsonProperty("top_predictors")]
    public JArray TopPredictors { get; set; }
}
