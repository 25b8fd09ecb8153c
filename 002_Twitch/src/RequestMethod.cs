/// <summary>The HTTP method MakeRequestAsync sends (TwitchApiClient.9.6).</summary>
public enum RequestMethod
{
    GET,
    POST,
    PUT,
    PATCH,
    DELETE,
}
