/*
 * Each existence check calls FetchChannelsAsync with a single filter set and reports whether
 * anything came back non-null. SendRaidRequestAsync builds a request URL from the source and
 * target channel names, sends it, and turns the outcome into a RaidResponse that carries either
 * Success or an Error message.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{
	public async Task<bool> ChannelExistsAsync(
		string channelName,
		bool includeHidden,
		int limit
		)
	{
		// Only the name, includeHidden and limit are passed, by position; every other filter is
		// null.
		var channel = await FetchChannelsAsync(channelName, includeHidden, limit, null, null, null, null, null, null, null).ConfigureAwait(false);
		return channel != null;
	}

	public async Task<bool> UserExistsAsync(
		string userName,
		bool includeBlocked
		)
	{
		var channel = await FetchChannelsAsync(userName, null, null, null, null, null, null, null, includeBlocked, null).ConfigureAwait(false);
		return channel != null;
	}

	public async Task<bool> StreamExistsAsync(
		string channelName,
		bool includeOffline
		)
	{
		var channel = await FetchChannelsAsync(channelName, null, null, null, null, null, null, null, null, includeOffline).ConfigureAwait(false);
		return channel != null;
	}

	public async Task<Twitch.ClientApi.Models.RaidResponse> SendRaidRequestAsync(
		string sourceChannel,
		string targetChannel
		)
	{
		var url = Module.q<string>(-513587931) + sourceChannel + Module.s<string>(-2041258632) + targetChannel;
		Twitch.ClientApi.Models.RaidResponse raid = null;
		try
		{
			var result = await SendRequestAsync<DataResponse<Twitch.ClientApi.Models.RaidResponse>>(url).ConfigureAwait(false);
			// Only the first entry of Data is used, and Success is set only on this path.
			raid = result.Data[0];
			raid.Success = true;
		}
		catch (TwitchApiError error)
		{
			// Only BadRequest and Conflict produce an error response; any other TwitchApiError
			// code leaves raid null.
			if (error.ErrorCode == HttpStatusCode.BadRequest)
			{
				Log.Error(string.Concat(new string[] { Module.s<string>(-1976727601), targetChannel, Module.s<string>(1878314958), error.Message, Module.r<string>(848968816) }));
				raid = new Twitch.ClientApi.Models.RaidResponse();
				raid.Error = error.Message;
			}
			else if (error.ErrorCode == HttpStatusCode.Conflict)
			{
				Log.Error(Module.q<string>(891202234));
				raid = new Twitch.ClientApi.Models.RaidResponse();
				raid.Error = error.Message;
			}
		}
		// The caller receives a success response, an error response or null.
		return raid;
	}
}
