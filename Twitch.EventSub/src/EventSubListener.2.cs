/*
 * Turns each incoming WebSocket frame into a parsed JSON object and queues it on the shared
 * messageChannel. Text and binary frames are both handled, with binary frames decoded as UTF-8.
 * Frames that are not valid JSON are dropped silently.
 */
using System;
using System.Text;
using System.Net.WebSockets;
using System.Threading.Channels;
using Common;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.ClientApi;
using Twitch.ClientApi.Responses;
using Twitch.ClientApi.Responses.EventSub;
using Twitch.Common;
using WebSocketSharp;
using Message = Twitch.ClientApi.Responses.EventSub.Message;

public partial class EventSubListener
{
    private void OnMessageReceived(object sender, MessageEventArgs e)
    {
        var data = string.Empty;
        if (e.IsText)
            data = e.Data;
        else if (e.IsBinary)
            data = UTF8Encoding.UTF8.GetString(e.RawData);
        // A JsonReaderException from malformed input is swallowed, so a bad frame is skipped and
        // nothing is queued for it.
        try
        {
            var j = JObject.Parse(data);
            // TryWrite returns at once instead of waiting, so this handler never blocks on the
            // channel.
            messageChannel.Writer.TryWrite(new JsonMessage(j));
        }
        catch (Newtonsoft.Json.JsonReaderException)
        {
        }
    }
}
