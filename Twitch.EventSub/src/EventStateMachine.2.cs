// https://dev.twitch.tv/docs/eventsub/handling-websocket-events

using System;
using System.Text;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using WebSocketSharp;


public partial class EventStateMachine
{
	/// <summary>
	/// Buffer between the WebSocket callback, which writes parsed messages, and RunAsync, which
	/// reads them.
	/// </summary>
	private Channel<JsonMessage> messageChannel;
	private void OnMessage( object sender, MessageEventArgs e )
	{
		string message = string.Empty;
		if ( e.IsText ) message = e.Data;
		else if ( e.IsBinary ) message = Encoding.ASCII.GetString( e.RawData );
		
		
		try
		{
			// Input that does not parse as a JSON object throws JsonReaderException, which the
			// catch below swallows, so that frame is dropped.
			var jsonObject = JObject.Parse( message );
			messageChannel.Writer.TryWrite( new JsonMessage( jsonObject ) );
		}
		catch ( JsonReaderException )
		{ }
	}
	
	private async Task RunAsync()
	{
		// Waits for data, and returns false once the writer is completed and the channel is empty,
		// ending the loop.
		while ( await messageChannel.Reader.WaitToReadAsync() )
		{
			while ( messageChannel.Reader.TryRead( out var jsonMessage ) )
			{
			}
		}
	}
}
