using System.Collections.Generic;

/// <summary>The older API's followed-games reply as TwitchApiClient.Follows reads it.</summary>
public class IdResponse
{
    public IEnumerable<string> Games { get; set; }
}
