/*
 * Loads an account and then connects, using the isConnecting flag to block re-entry; if the
 * account lookup fails, it tears down and raises Disconnected instead. Handlers are attached only
 * once an account is found.
 */
using System;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common;
using Serilog;
using Twitch.ChatClient;
using Twitch.ClientApi.V5;
using WebSocketSharp;

public partial class PageCache : IrcClientBase
{
	private async Task<bool> ConnectAsync(string url, string host)
	{
		// A call made while another is still connecting returns false and changes nothing.
		if (isConnecting)
		{
			return false;
		}
		isConnecting = true;
		// Detaching first keeps repeated calls from subscribing the same handlers twice.
		LoginCompleted -= HandleEventAsync;
		Disconnected -= OnSocketClosed;
		nickname = url;
		currentChannel = host;
		ChannelState.Clear();
		try
		{
			account = await Configuration.GetAccountAsync();
		}
		catch (WebSocketFailure)
		{
			Log.Debug(UserName + "Invalid URI passed to IrcClientBase websocket");
			isConnecting = false;
			Teardown();
			RaiseDisconnected();
			return false;
		}
		// Both failure paths clear the flag before tearing down, so a later call can retry.
		if (account == null)
		{
			Log.Debug(UserName + "tried to connect to socket but it was null");
			isConnecting = false;
			Teardown();
			RaiseDisconnected();
			return false;
		}
		LoginCompleted += HandleEventAsync;
		Disconnected += OnSocketClosed;
		await ConnectAsync();
		isConnecting = false;
		return IsConnected;
	}

	private async Task<bool> SendMessageAsync(string url, string topic)
	{
		return await Configuration.SendAsync(url, account.GetId(), topic).ConfigureAwait(continueOnCapturedContext: false);
	}

	/// <summary>
	/// Differs from ProbeAsync only in the flag passed to SendRawAsync.
	/// </summary>
	private async Task RequestAsync(string name)
	{
		await Configuration.SendRawAsync(name, false).ConfigureAwait(continueOnCapturedContext: false);
	}

	private async Task ProbeAsync(string target)
	{
		await Configuration.SendRawAsync(target, true).ConfigureAwait(continueOnCapturedContext: false);
	}
}
