/*
 * Overrides that pass existence checks, lookups and saves to the api field. Fetch and refresh
 * differ only in the flag given to LookupAsync, and save reports whether a result came back.
 */
using System.Threading.Tasks;

public partial class TwitchChatClient : IrcClientBase
{
	public override async Task ExistsAsync(string key, bool force, int count)
	{
		await api.QueryExistsAsync(key, force, count);
	}

	public override async Task FetchAsync(string key)
	{
		await api.LookupAsync(key, false).ConfigureAwait(false);
	}

	public override async Task RefreshAsync(string key)
	{
		await api.LookupAsync(key, true).ConfigureAwait(false);
	}

	public override async Task<bool> SaveAsync(string key, string name, int version, string requestId)
	{
		// The object cast makes this a plain reference check, so any non-null result counts as
		// true.
		return (object)await api.SavePageAsync(key, name, version, requestId).ConfigureAwait(false) != null;
	}
}
