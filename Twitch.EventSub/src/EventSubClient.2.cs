/*
 * Turns each websocket frame, whether text or UTF-8 decoded binary, into a parsed JSON object and
 * queues it on an unbounded channel for one consumer; frames that fail JSON reading are dropped.
 */
using System.Text;
using System.Threading.Channels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;

public partial class EventSubClient
{
    /// <summary>
    /// SingleReader lets the channel optimize for the one consumer; being unbounded, writes never
    /// wait for space.
    /// </summary>
    private Channel<JsonEnvelope> messageChannel = Channel.CreateUnbounded<JsonEnvelope>(
        new UnboundedChannelOptions
        {
            SingleReader = true
        });

    /// <summary>
    ///     Triggered when the websocket client receives a message.
    /// </summary>
    private void OnMessageReceived(
        object? sender,
        MessageEventArgs eventArgs)
    {
        string rawMessage = "";

        if (eventArgs.IsText)
        {
            rawMessage = eventArgs.Data;
        }
        else if (eventArgs.IsBinary)
        {
            // Binary payloads are read as UTF-8 JSON text.
            rawMessage = Encoding.UTF8.GetString(eventArgs.RawData);
        }

        try
        {
            JObject incoming = (JObject)JsonConvert.DeserializeObject(rawMessage)!;
            messageChannel.Writer.TryWrite(new JsonEnvelope(incoming));
        }
        catch (JsonReaderException)
        {
            // ignored
        }
    }
}
