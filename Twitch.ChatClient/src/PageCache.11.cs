/*
 * Private async helpers forward page-cache checks to Options, passing CurrentEnvelope's root where
 * needed.
 */
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using System.Threading.Tasks;
using WebSocketSharp;

public partial class PageCache : IrcClientBase
{
	private async Task<bool> ContainsPageAsync(string container, string key)
	{
		bool exists = await Options.ContainsAsync(container, key).ConfigureAwait(continueOnCapturedContext: false);
		return exists;
	}

	private async Task<CachedPage> FetchPageAsync(string pageName, bool force)
	{
		// Unlike the other helpers, this await keeps the captured context.
		CachedPage page = await Options.FetchPageAsync(pageName, CurrentEnvelope.GetRoot(), force);
		return page;
	}

	private async Task<bool> TryAddAsync(string requestedKey, string suffix)
	{
		// Returns false before touching Options when not connected.
		if (!IsConnected2)
		{
			return false;
		}
		// Ordinal, case-sensitive comparison: a key differing from the root only by case still
		// reaches validation.
		bool flag = string.Equals(requestedKey, CurrentEnvelope.GetRoot());
		if (flag)
		{
			return false;
		}
		return await Options.ValidatePageAsync(CurrentEnvelope.GetRoot(), requestedKey, suffix).ConfigureAwait(continueOnCapturedContext: false);
	}
}
