/*
 * Deletes selected EventSub subscriptions and starts the runner. DeleteInactiveSubscriptionsAsync
 * lists subscriptions and deletes each one whose transport method matches a fixed value and whose
 * status differs from another. StartAsync, guarded by isStarted, creates a cancellation source, a
 * single-reader message channel and a WebSocket wired to four handlers, then connects and launches
 * RunAsync in the background.
 */
using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using WebSocketSharp;

public partial class AsyncTaskRunner
{
	private async Task DeleteInactiveSubscriptionsAsync()
	{
		SubscriptionResponse response;
		try
		{
			// If listing fails, the method logs and returns, so no deletions are attempted.
			response = await apiClient.GetSubscriptionsAsync().ConfigureAwait(false);
		}
		catch (NetworkException)
		{
			Logger.Debug(Module.q<string>(-574498876));
			return;
		}

		Logger.Debug(Module.u<string>(1133148379));

		foreach (SubscriptionData subscription in response.GetData())
		{
			// The transport and status comparisons ignore case.
			if (!string.Equals(subscription.GetTransport().GetMethod(), Module.p<string>(1912714867), StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}

			if (string.Equals(subscription.GetStatus(), Module.r<string>(-1156747484), StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}

			try
			{
				await apiClient.DeleteSubscriptionAsync(subscription.GetId()).ConfigureAwait(false);
			}
			catch (NetworkException)
			{
				Logger.Debug(string.Concat(new string[]
				{
					Module.r<string>(-2079776583),
					subscription.GetSubscriptionType(),
					Module.q<string>(702437325),
					subscription.GetVersion(),
					Module.q<string>(1629238075)
				}));
				// The first failed delete ends the loop, and any later subscriptions are left in
				// place.
				return;
			}
		}
	}

	public async Task<bool> StartAsync()
	{
		if (!isStarted)
		{
			Logger.Debug(Module.p<string>(-534730588));

			cancellationTokenSource = new CancellationTokenSource();
			UnboundedChannelOptions options = new UnboundedChannelOptions();
			// SingleReader lets the channel optimise for one consumer, so only one reader may
			// drain it.
			options.SingleReader = true;
			messageChannel = Channel.CreateUnbounded<QueuedMessage>(options);

			webSocket = new WebSocket(Module.s<string>(991414059), Array.Empty<string>());
			webSocket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
			webSocket.OnOpen += new EventHandler(OnWebSocketOpen);
			webSocket.OnClose += new EventHandler<CloseEventArgs>(OnWebSocketClose);
			webSocket.OnError += new EventHandler<ErrorEventArgs>(OnWebSocketError);
			webSocket.OnMessage += new EventHandler<MessageEventArgs>(OnWebSocketMessage);

			// ConnectAsync returns at once, and the outcome arrives through the OnOpen or OnError
			// handlers.
			webSocket.ConnectAsync();
			Task.Factory.StartNew<Task>(new Func<Task>(RunAsync), TaskCreationOptions.LongRunning);
		}

		// StartAsync returns true even when isStarted was already set.
		return true;
	}
}
