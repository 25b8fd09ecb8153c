/*
 * Sends clip-related POST requests through the client's HttpPost and passes back its boolean
 * result; ClipVideo also turns any TwitchApiError into false.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<bool> ApiClipping(string userId, string api)
	{
		return await HttpPost($"/users/{userId}/ClipVideo?api={api}").ConfigureAwait(false);
	}

	public async Task<bool> TestBlockedTermsAsync(string channelName)
	{
		// Calls AddBlockedTermsAsync with an empty term list, so no terms are supplied.
		return await AddBlockedTermsAsync(channelName, new List<string>());
	}

	public async Task<bool> ClipVideo(string userId)
	{
		try
		{
			return await HttpPost($"/users/ClipVideo/{userId}").ConfigureAwait(false);
		}
		catch (TwitchApiError ex)
		{
			// Only NotFound is logged; other TwitchApiError codes fall through to false silently.
			if (ex.ErrorCode == System.Net.HttpStatusCode.NotFound)
			{
				Log.Error("Error with recording clip for " + userId + ". Alpha algo used.");
			}
		}
		return false;
	}
}
