/*
 * Turns each incoming WebSocket frame, whether text or binary, into a JSON object and queues it on
 * the message channel. Frames that fail JSON parsing are silently dropped.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Channels;
using WebSocketSharp;

/// <summary>
/// Implementation of an EventSub client
/// </summary>
public partial class EventSubListener
{
    void OnMessage(object sender, MessageEventArgs e)
    {
        var data = string.Empty;

        if (IsTextMessage(e))
        {
            data = GetMessageData(e);
        }
        else if (IsBinaryMessage(e))
        {
            // Binary payloads are decoded as UTF-8, so both frame kinds reach the parser as the
            // same text.
            data = DecodeBytes(GetUtf8Encoding(), GetRawData(e));
        }

        JObject json;

        try
        {
            json = (JObject)ParseJson(data);
            messageChannel.Writer.TryWrite(new ChannelMessage(json));
        }
        catch (JsonReaderException)
        {
        }
    }
}
