/*
 * Handles JOIN commands and sends chat lines for the client. A JOIN from the client's own login
 * completes the channel join, while a JOIN from anyone else queues a throttled user lookup.
 * Outgoing chat is then passed to RaiseRead so handlers also see it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Twitch.ClientApi;
using Twitch.Common;

public partial class PageCache : IrcClientBase
{
	private async void OnJoin(CommandContext context)
	{
		// Only the first space-separated word is used here; the user request below gets the whole
		// argument string.
		string text = context.Arguments.Split(' ')[0];
		// Case is ignored, so this login's own JOIN still matches if its casing differs.
		if (string.Equals(context.Sender, LoginName, StringComparison.OrdinalIgnoreCase))
		{
			await OnJoinedChannelAsync(text);
		}
		else if (UserTracker != null)
		{
			Account account = new Account();
			account.SetName(context.Sender);
			ThrottleRequest(new UserRequest
			{
				User = account,
				Channel = context.Arguments
			});
		}
	}

	private async Task<bool> SendToChannelAsync(string target, string text)
	{
		return await store.SendMessageAsync(target, text).ConfigureAwait(continueOnCapturedContext: false);
	}

	private async Task<bool> SendWhisperAsync(string target, string text)
	{
		return await store.SendWhisperAsync(target, text).ConfigureAwait(continueOnCapturedContext: false);
	}

	public async Task SendChatMessageAsync(string message, string name)
	{
		if (JoinedChannels.Count == 0)
		{
			return;
		}
		// Anything over 500 characters is logged and dropped, not split.
		if (message.Length > 500)
		{
			Serilog.Log.Error(string.Format("", UserName, message.Length, message));
			return;
		}
		if (string.IsNullOrEmpty(message))
		{
			Serilog.Log.Error("" + UserName + "");
			return;
		}
		// Only the first joined channel receives the message.
		string channel = JoinedChannels.First();
		string line = "" + channel + "" + message;
		if (!string.IsNullOrEmpty(name))
		{
			line = "" + name + "" + line;
		}
		await SendCommandAsync(line);
		CommandContext context = CreateContext(message, name);
		if (context != null)
		{
			RaiseRead(context);
		}
	}

	private async Task CheckPageAsync(string key)
	{
		await store.HasPageAsync(key, false, 0);
	}
}
