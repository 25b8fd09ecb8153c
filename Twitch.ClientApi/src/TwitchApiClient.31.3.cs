/*
 * Changes a channel's chat modes and starts raids on top of this client's shared request helpers.
 * The three mode setters each pass one setting's values in a fixed argument position to
 * SendRequestAsync, leave every other position null, and report success when a non-null result
 * comes back. Raid builds a GET URL from two channel names and flags the first returned entry as
 * successful. It turns two known HTTP error codes into a RaidResponse that carries the error
 * message.
 */
using Serilog;
using System.Net;
using System.Threading.Tasks;
using Twitch.ClientApi.Models;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{
	public async Task<bool> SetFollowerMode(string channelId, bool enabled, int duration)
	{
		// Enabled and duration fill the second and third positions; the other seven are null.
		return await SendRequestAsync(channelId, enabled, duration, null, null, null, null, null, null, null).ConfigureAwait(false) != null;
	}

	public async Task<bool> SetSubscriberMode(string channelId, bool enabled)
	{
		// Enabled fills the ninth position, so only that setting is sent.
		return await SendRequestAsync(channelId, null, null, null, null, null, null, null, enabled, null).ConfigureAwait(false) != null;
	}

	public async Task<bool> SetUniqueChatMode(string channelId, bool enabled)
	{
		// Enabled fills the tenth and last position.
		return await SendRequestAsync(channelId, null, null, null, null, null, null, null, null, enabled).ConfigureAwait(false) != null;
	}

	public async Task<RaidResponse> Raid(string fromChannelName, string toChannelName)
	{
		RaidResponse response = null;
		try
		{
			string url = ApiClientConfiguration.RaidUrlBuilder + fromChannelName + ApiClientConfiguration.RaidUrlMid + toChannelName;
			ApiResponse<RaidResponse> raidResponse = await Get<ApiResponse<RaidResponse>>(url).ConfigureAwait(false);

			// Only the first entry of Data is used and returned.
			response = raidResponse.Data[0];
			response.Success = true;
		}
		catch (TwitchApiError apiError)
		{
			// Other TwitchApiError codes match neither branch, so response stays null and the
			// caller gets null rather than an exception.
			if (apiError.ErrorCode == HttpStatusCode.BadRequest)
			{
				Log.Error("Raid failed: Channel is raiding itself: " + toChannelName + ". Message: " + apiError.Message + ".");
				response = new RaidResponse();
				response.Error = apiError.Message;

			}
			else if (apiError.ErrorCode == HttpStatusCode.Conflict)
			{
				Log.Error("Raid failed: This channel is already raiding");
				response = new RaidResponse();
				response.Error = apiError.Message;
			}
		}

		// The result is null, a response marked Success, or a new response with only Error set.
		return response;
	}
}
