using Serilog;
using System;
using System.Threading.Tasks;

public partial class TwitchChatClient : TwitchChatClientBase
{
	/// <summary>
	/// async void so it can serve as an event handler; exceptions thrown after the first await are
	/// not returned to any caller.
	/// </summary>
	private async void HandleEvent(object sender = null, EventArgs e = null)
	{
		// Runs nothing unless connected, so no message is sent on a closed socket.
		if (!IsSocketAlive)
		{
			return;
		}
		Log.Debug(Module.q<string>(717814857) + Username + Module.p<string>(683973676));
		await SendLoggedAsync(Module.r<string>(-1119177805));
		// With a password, the password line goes first, before the nick and user lines.
		if (!string.IsNullOrEmpty(Password))
		{
			await SendLoggedAsync(Module.q<string>(-1169855655) + Password);
			await SendLoggedAsync(Module.r<string>(-1168917122) + Username);
			await SendLoggedAsync(Module.s<string>(108861162) + Username + Module.s<string>(84117977) + Username);
		}
		else
		{
			await SendLoggedAsync(Module.s<string>(744236199) + Username);
			await SendLoggedAsync(Module.s<string>(108861162) + Username + Module.r<string>(1901400380) + Username);
		}
		// Removes HandleEvent from Ready only after every message above has been awaited.
		Ready -= new EventHandler(HandleEvent);
	}
}
