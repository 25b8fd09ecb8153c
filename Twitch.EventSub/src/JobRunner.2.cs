/*
 * Turns each WebSocket message, text or binary, into a string, parses it as JSON and queues the
 * result on a channel; malformed JSON is dropped.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using Twitch.ClientApi;
using WebSocketSharp;
using System.Threading.Channels;

public partial class JobRunner
{
    Channel<JobRunner.ChannelMessage> messageChannel;

    void OnMessage(object sender, MessageEventArgs e)
	{
		string text = string.Empty;
		if (IsTextMessage(e))
			text = GetMessageText(e);
		else if (IsBinaryMessage(e))
			text = DecodeBytes(GetUtf8Encoding(), GetRawData(e));
		try
		{
			JObject json = (JObject)ParseJson(text);
			// TryWrite does not wait, so a message is lost if the channel refuses it.
			messageChannel.Writer.TryWrite(new JobRunner.ChannelMessage(json));
		}
		catch (JsonReaderException)
		{
		}
	}
}
