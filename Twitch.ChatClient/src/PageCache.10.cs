/*
 * Answers existence checks through Options and, when the connection opens, sends a fixed sequence
 * of lines built from nickname, choosing a longer sequence when pendingName is set.
 */
using System;
using System.Threading.Tasks;

public partial class PageCache : IrcClientBase
{
	internal async Task ExistsAsync(string name)
	{
		await Options.ExistsAsync(name, true).ConfigureAwait(false);
	}

	internal async Task<bool> RecordExistsAsync(string container, string key, int limit, string filter)
	{
		RecordResult record = await Options.FetchRecordAsync(container, key, limit, filter).ConfigureAwait(false);
		// Existence means only that the fetch returned a non-null record.
		return record != null;
	}

	private async void HandleOpened(object sender, EventArgs e)
	{
		// Returning here skips the unsubscribe at the end, so the handler stays attached and runs
		// again on the next Started event.
		if (!IsConnected2)
		{
			return;
		}
		Log.Debug(Module.p<string>(570597578) + Username + Module.p<string>(-1069806691));
		await SendAsync(Module.p<string>(788462018));
		if (string.IsNullOrEmpty(pendingName))
		{
			await SendAsync(Module.s<string>(1051305686) + nickname);
			await SendAsync(Module.r<string>(-271509698) + nickname + Module.p<string>(1203665697) + nickname);
		}
		else
		{
			await SendAsync(Module.q<string>(-514651784) + pendingName);
			await SendAsync(Module.r<string>(652345361) + nickname);
			await SendAsync(Module.p<string>(203094778) + nickname + Module.s<string>(-1718573264) + nickname);
		}
		// Detaching after the sends means the sequence goes out only once.
		Started -= HandleOpened;
	}
}
