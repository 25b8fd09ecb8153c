namespace Twitch.EventSub.Models
{
    /// <summary>
    /// The metadata of an EventSub websocket message; its message_type picks the payload class
    /// (EventSubMessage in EventSubMessage.Payloads.cs).
    /// </summary>
    public class Metadata
    {
        public string message_type { get; set; }
    }
}
