using System;
using Newtonsoft.Json;

/// <summary>The users event data.</summary>
public class UserChannelEventArgs : EventArgs
{
    #region Private Fields
    /// <summary>
    /// The JSON names come from the JsonProperty attributes, so these fields and properties can be
    /// renamed without changing the wire format. Unset values stay null.
    /// </summary>
    private BadgeSet _u;
    private string _c;
    #endregion

    /// <summary>Gets or sets the user.</summary>
    /// <value>The user responsible for the event.</value>
    [JsonProperty("user")]
    public BadgeSet User {
        get { return _u; }
        set { _u = value; }
    }
    
    /// <summary>Gets or sets the channel.</summary>
    /// <value>The channel of the event.</value>
    [JsonProperty("channel")]
    public string Channel {
        get { return _c; }
        set { _c = value; }
    }
}
