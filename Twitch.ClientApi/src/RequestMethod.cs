/// <summary>The HTTP method MakeRequestAsync sends (TwitchApiClient.RewardsAndMarkers).</summary>
public enum RequestMethod
{
    GET,
    POST,
    PUT,
    PATCH,
    DELETE,
}
