/*
 * Builds request paths from a broadcaster id, and in one call a message id, then returns the
 * boolean result of Download or SendDeleteRequest.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{
	public async Task<bool> UpdateChatSettings(string broadcasterId)
	{
		string query = Module.o<string>(68719741) + broadcasterId;
		try
		{
			return await Download(query).ConfigureAwait(false);
		}
		catch (TwitchApiError e)
		{
			// Every TwitchApiError yields false, but only NotFound is also logged.
			if (e.ErrorCode == HttpStatusCode.NotFound)
				Log.Error(Module.r<string>(914344312));
			return false;
		}
	}

	public async Task<bool> DeleteChatMessages(string broadcasterId, string messageId)
	{
		string query = Module.r<string>(-441472330) + broadcasterId + Module.q<string>(-832205900) + messageId;
		// Unlike UpdateChatSettings, errors from Download reach the caller here.
		return await Download(query).ConfigureAwait(false);
	}

	public async Task<bool> DeleteAllChatMessages(string broadcasterId)
	{
		// The scope list stays empty when passed on.
		List<string> scopes = new List<string>();

		return await SendDeleteRequest(broadcasterId, scopes);
	}
}
