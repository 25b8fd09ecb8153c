using System;
using System.Threading.Tasks;

public partial class TwitchChatClient : TwitchChatClientBase
{
	private async Task<bool> EnableShieldModeAsync(string category, string key, int index = 50, string title = null)
	{
		ApiResponse response = await Options.FetchPageAsync(category, key, index, title).ConfigureAwait(continueOnCapturedContext: false);
		return response != null;
	}

	private async Task ClearShieldModeAsync(string key)
	{
		await Options.ProbeAsync(key, true).ConfigureAwait(continueOnCapturedContext: false);
	}

	/// <summary>
	/// async void so it can serve as an event handler; exceptions thrown after the first await are
	/// not returned to any caller.
	/// </summary>
	private async void HandleEvent(object sender = null, EventArgs e = null)
	{
		// Runs nothing unless connected, so no message is sent on a closed socket.
		if (!IsConnected)
		{
			return;
		}
		Log.Debug(Module.q<string>(717814857) + UserName + Module.p<string>(683973676));
		await SendMessageAsync(Module.r<string>(-1119177805));
		// With a previous channel, an extra message naming it goes first, before the new channel's
		// messages.
		if (!string.IsNullOrEmpty(currentChannel))
		{
			await SendMessageAsync(Module.q<string>(-1169855655) + currentChannel);
			await SendMessageAsync(Module.r<string>(-1168917122) + channelName);
			await SendMessageAsync(Module.s<string>(108861162) + channelName + Module.s<string>(84117977) + channelName);
		}
		else
		{
			await SendMessageAsync(Module.s<string>(744236199) + channelName);
			await SendMessageAsync(Module.s<string>(108861162) + channelName + Module.r<string>(1901400380) + channelName);
		}
		// Removes OnStopped from Ready only after every message above has been awaited.
		Ready -= new EventHandler(OnStopped);
	}
}
