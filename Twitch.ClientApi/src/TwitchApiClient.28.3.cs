using Newtonsoft.Json.Linq;
using Serilog;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{
	/// <summary>
	/// Sends a query holding the given token to the given endpoint.
	/// </summary>
	/// <param name="endpoint">Endpoint that is appended to the request address.</param>
	/// <param name="token">Value sent with the query.</param>
	/// <returns><see langword="false"/> when the API reports an error.</returns>
	public async Task<bool> SendPayloadAsync(string endpoint, string token)
	{
		string url = "" + endpoint;
		JObject query = new JObject
		{
			{ "", token }
		};
		try
		{
			// Only TwitchApiError is turned into false; any other exception still reaches the
			// caller. ConfigureAwait(false) avoids resuming on the caller's context.
			return await SendGETQuery<bool>(url, query).ConfigureAwait(false);
		}
		catch (TwitchApiError)
		{
			return false;
		}
	}

	/// <summary>
	/// Updates the channel with the given page number after checking it against the allowed values.
	/// </summary>
	/// <param name="query"></param>
	/// <param name="includeHidden"></param>
	/// <param name="pageNumber">Must be one of the allowed page numbers.</param>
	/// <returns><see langword="true"/> when a channel was returned.</returns>
	public async Task<bool> LookupChannelAsync(string query, bool includeHidden, int pageNumber)
	{
		// A value outside the list is rejected before any request is sent. The caller gets the
		// same false as when no channel comes back.
		if (!AllowedPageNumbers.Contains(pageNumber))
		{
			Log.Warning(string.Format("", string.Join("", AllowedPageNumbers), pageNumber));
			return false;
		}
		// Arguments are positional: includeHidden goes in the sixth slot and pageNumber in the
		// seventh; every other filter stays null.
		ChannelModel channel = await FetchChannelsAsync(query, null, null, null, null, includeHidden, pageNumber, null, null, null).ConfigureAwait(false);
		return channel != null;
	}

	/// <summary>
	/// Updates the channel status with the given duration.
	/// </summary>
	/// <param name="name"></param>
	/// <param name="isActive"></param>
	/// <param name="seconds">Between 0 and 129600.</param>
	/// <returns><see langword="true"/> when a channel was returned.</returns>
	public async Task<bool> SetChannelStatusAsync(string name, bool isActive, int seconds)
	{
		// Both bounds are inclusive: 129600 seconds (36 hours) is accepted, 129601 is refused
		// without a request.
		if (seconds < 0 || seconds > 129600)
		{
			Log.Warning(string.Format("", seconds));
			return false;
		}
		// isActive fills the fourth slot and seconds the fifth; the remaining filters stay null.
		ChannelModel channel = await FetchChannelsAsync(name, null, null, isActive, seconds, null, null, null, null, null).ConfigureAwait(false);
		return channel != null;
	}
}
