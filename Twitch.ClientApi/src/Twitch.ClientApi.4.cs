/*
 * Builds request paths for polls, guest sessions, follow and notification status, then passes each
 * one to the shared RequestAsync helper. Only GetPollAsync turns failures into null; the other
 * methods have no try/catch, so any exception from RequestAsync reaches their callers.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Models.Api;
using Common;

public partial class TwitchApiClient
{
	public async Task<Poll> GetPollAsync(
		BroadcastEndState request,
		string segment1,
		string choice
	)
	{
		try
		{
			var response = await RequestAsync<ApiResponse3<Poll>>(
					$"api/v2/polls?{request}&modelId={segment1}&modelType={choice}")
				.ConfigureAwait(false);

			// An empty or missing result list gives null, so First never throws here.
			if (response.Results == null ||
				response.Results.Count == 0)
				return null;

			return response.Results.First();
		}
		catch (ApiNoResultException)
		{
			return null;
		}
		catch (Exception ex)
		{
			// The method name is the log message, and the result is null, the same as when no poll
			// is found.
			Log.Logger.Error(ex, nameof(GetPollAsync));
			return null;
		}
	}

	public async Task<bool> SendFourPartRequestAsync(string segment1, string segment2, string segment3, string segment4)
	{
		return await RequestAsync(
				$"api/users/following/channels/status/{segment1}/{segment2}/{segment3}/{segment4}")
			.ConfigureAwait(false);
	}

	public async Task<GuestSession> GetGuestSession(string segment1, string segment2, string segment3)
	{
		var response = await RequestAsync<ApiResponse3<GuestSession>>(
				$"/api/guests/{segment1}/{segment2}/{segment3}")
			.ConfigureAwait(false);

		// FirstOrDefault gives null when Data is empty.
		return response.Data.FirstOrDefault();
	}

	public async Task<bool> GetNotificationsEnabledAsync(string firstValue, string secondValue, string suffix)
	{
		return await RequestAsync(
					$"api/users/{firstValue}" + '/' +
					$"follows/channels/{secondValue}" + '/' +
					$"notifications/{suffix}")
			.ConfigureAwait(false);
	}

	public async Task<bool> SendPathAsync(string path)
	{
		// A path starting with a slash would give a double slash after api/.
		return await RequestAsync("api/" + path).ConfigureAwait(false);
	}

	public async Task<bool> SendFormattedRequestAsync(string value1, string value2, string value3, string value4, int number)
	{
		// For example, a, b, c, d and 7 give a/b/c/d/7, with no api/ prefix.
		var address = string.Format("{0}/{1}/{2}/{3}/{4}", value1, value2, value3, value4, number);
		return await RequestAsync(address).ConfigureAwait(true);
	}
}
