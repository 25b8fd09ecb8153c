/*
 * Converts each incoming WebSocket frame, text or binary, to a string, parses it as a JSON object
 * and queues it on a channel.
 */
using System;
using System.Threading.Channels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;

public partial class TwitchEventSubClient
{
    private void OnMessageReceived(object sender, MessageEventArgs e)
    {
        // Stays empty for frames that are neither text nor binary.
        var res = string.Empty;

        if (IsTextMessage(e))        res = GetMessageData(e);
        else if (IsBinaryMessage(e)) res = DecodeBytes(GetUtf8Encoding(), GetRawData(e));

        // Text that fails JSON parsing is dropped without queuing anything.
        try
        {
            var obj = (JObject)ParseJson(res);

            messageChannel.Writer.TryWrite(new ChannelMessage(obj));
        }
        catch (JsonReaderException)
        {
        }
    }
}
