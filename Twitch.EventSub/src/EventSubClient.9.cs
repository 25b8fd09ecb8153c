using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading.Channels;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using Serilog;

using Twitch.ClientApi;

using WebSocketSharp;

using Twitch.Common.Events.SharedObjects;

/// <summary>
/// The primary client class for Twitch EventSub API.
/// </summary>
public partial class EventSubClient
{
    /// <summary>
    /// This method will process the websocket data to handle all necessary data.
    /// </summary>
    private void OnSocketMessage(object sender, MessageEventArgs e)
    {
        string str = string.Empty;
        if (e.IsBinary)
        {
            // Binary frames are decoded as UTF-8 text so they go through the same JSON parsing as
            // text frames.
            str = Encoding.UTF8.GetString(e.RawData);
        }
        else if (e.IsText)
        {
            str = e.Data;
        }
        // A message that is not valid JSON is dropped here without any logging.
        try
        {
            var event_json = (JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(str);
            messageChannel2.Writer.TryWrite(new PayloadEnvelope(event_json));
        }
        catch (Newtonsoft.Json.JsonReaderException)
        {
        }
    }

    /// <summary>
    /// Asynchronously process queued events.
    /// </summary>
    private async Task RunReceiveLoop()
    {
        // Returns only after the channel's writer is completed and every queued item has been
        // read.
        while (await messageChannel2.Reader.WaitToReadAsync())
        {
            while (messageChannel2.Reader.TryRead(out PayloadEnvelope n))
            {
                DispatchPayload(n);
            }
        }
    }
}
