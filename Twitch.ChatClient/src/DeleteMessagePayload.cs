using Newtonsoft.Json;

/// <summary>The delete message object.</summary>
public class DeleteMessagePayload : ViewerEventArgs  
{
    #region Private Fields
    /// <summary>
    /// Both fields stay null until set. Newtonsoft.Json writes unset values as JSON null unless its
    /// settings ignore nulls.
    /// </summary>
    private string _t;
    private string _m;
    #endregion

    /// <summary>Gets or sets the target message (id) to delete</summary>
    /// <value>The target message id to delete.</value>
    [JsonProperty("targetMessageId")]
    public string TargetMessageId {
        get { return _t; }
        set { _t = value; }
    }

    /// <summary>Gets or sets the message to send to the chat stating the reason the message was deleted.</summary>
    /// <value>The message to send.</value>
    [JsonProperty("message")]
    public string Message {
        get { return _m; }
        set { _m = value; }
    }
}
/// <summary>The timeout message object.</summary>
public class DurationPayload : ViewerEventArgs 
{
    #region Private Fields
    /// <summary>
    /// An unset duration is sent as 0 seconds, not left out of the JSON, so callers must always set
    /// it before sending.
    /// </summary>
    private int _d = 0;
    #endregion

    /// <summary>Gets or sets the duration.</summary>
    /// <value>The length of the timeout in seconds.</value>
    [JsonProperty("duration")]
    public int Duration {
        get { return _d; }
        set { _d = value; }
    }        
}
