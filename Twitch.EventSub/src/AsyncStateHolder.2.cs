/*
 * Parses each incoming WebSocket frame as JSON and queues it on a channel.
 */
using Newtonsoft.Json.Linq;
using System.Text;
using System.Threading.Channels;
using WebSocketSharp;

public partial class AsyncStateHolder
{
    Channel<ChannelMessage> messageChannel;

    void OnMessageReceived(object sender, MessageEventArgs e)
    {
        string returnMessage = string.Empty;
        // Binary frames are decoded as UTF-8 text.
        returnMessage = !e.IsBinary ? e.Data : Encoding.UTF8.GetString(e.RawData);
        try
        {
            // Text that is not valid JSON throws here and is dropped unqueued.
            var jobject = JObject.Parse(returnMessage);
            messageChannel.Writer.TryWrite(new ChannelMessage(jobject));
        }
        catch (Newtonsoft.Json.JsonReaderException)
        {

        }
    }
}
