/*
 * Fetches per-login API records, charity data and a channel search result through shared request
 * helpers on this partial class. GetResponsesAsync sets a flag on each record it returns, either
 * on all of them or only on those matched against a second per-login ID list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<List<ApiResponse>> GetResponsesAsync(string login, bool live = false)
	{
		// The format receives !live, so the request parameter is the inverse of the live argument.
		List<ApiResponse> entries = await _rqHt1BFqawDKcgI7ZaPDi6CW4Kh<ApiResponse>(string.Format(Module.o<string>(2087146446), login, !live), -1).ConfigureAwait(false);
		if (entries.Count <= 0)
		{
			return new List<ApiResponse>();
		}
		if (!live)
		{
			foreach (ApiResponse entry in entries)
			{
				entry._zWceptEBNCC7lY0a4PqJcMBf5TGA = true;
			}
			return entries;
		}
		List<string> ids = await _fCceGPaEAwmNe8jC1WA3AqEuWDOb(login);
		// An empty ID list returns the entries with no flag set.
		if (!ids.Any())
		{
			return entries;
		}
		foreach (ApiResponse entry in entries)
		{
			if (ids.Contains(entry.Id))
			{
				entry._zWceptEBNCC7lY0a4PqJcMBf5TGA = true;
			}
		}
		return entries;
	}

	public async Task<CharityData> GetCharityAsync(string login)
	{
		List<CharityData> obj = await _rqHt1BFqawDKcgI7ZaPDi6CW4Kh<CharityData>(Module.p<string>(-1973739739) + login, -1).ConfigureAwait(false);
		// Yields null when the helper returns null or an empty list.
		return obj?.FirstOrDefault();
	}

	public async Task<ChannelSearchResult> SearchChannelAsync(string login)
	{
		_35r0s7XhUtywPKD07xT3tZgkspf<ChannelSearchResult> result = await _Mk0dnpKC3rRES6PvVM6hZ6uq3Ru<_35r0s7XhUtywPKD07xT3tZgkspf<ChannelSearchResult>>(Module.q<string>(320678994) + login + Module.r<string>(1514383699) + login).ConfigureAwait(false);
		// Zero or several matches, for example two, both log a warning and return null.
		if (result._wEBcPbMXgOQ8ZcSIaa1cPaJD2as.Count != 1)
		{
			Log.Warning(Module.o<string>(380393163) + login);
			return null;
		}
		return result._wEBcPbMXgOQ8ZcSIaa1cPaJD2as.First();
	}
}
