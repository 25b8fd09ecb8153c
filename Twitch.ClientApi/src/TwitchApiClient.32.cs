using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
	/// <summary>
	///     Builds the request from a format string and the extra query values, then sends it without a body.
	/// </summary>
	/// <param name="firstText">First value placed in the request format.</param>
	/// <param name="secondText">Second value placed in the request format.</param>
	/// <param name="thirdText">Third value placed in the request format.</param>
	/// <param name="number">Numeric value placed in the request format.</param>
	/// <param name="payload">Extra values appended to the request one by one.</param>
	public async Task<bool> SendExtendedRequestAsync(string firstText, string secondText, string thirdText,
		int number, JObject payload)
	{
		// The format string comes from Module.r, so the order of firstText, secondText, thirdText
		// and number must match its placeholders.
		var request = string.Format(Module.r<string>(295597552), firstText, secondText, thirdText, number);
		foreach (var item in payload)
		{
			// Each pass re-formats the whole address built so far, so values are appended in the
			// order the payload yields its properties; an empty payload leaves the address as
			// first built.
			request = string.Format(Module.s<string>(-261289872), request, item.Key, item.Value);
		}

		return await SendJsonAsync(request, null).ConfigureAwait(false);
	}

	/// <summary>
	///     Requests a list from the API and returns its entry when exactly one was returned.
	/// </summary>
	/// <param name="query">Content sent with the request.</param>
	/// <param name="baseUrl">Base part of the request URL.</param>
	/// <param name="path">Endpoint part of the request URL.</param>
	private async Task<ApiListItem> FetchListAsync(JObject query, string baseUrl, string path)
	{
		// A null query returns null before any request is sent.
		if (query == null)
		{
			return null;
		}

		var text = Module.o<string>(1732223033) + baseUrl + Module.p<string>(2111080124) + path;
		var jsonDataArray = await this
			.SendJsonAsync<ApiResponse<List<ApiListItem>>>(text, query).ConfigureAwait(false);
		ApiListItem result;
		// Zero entries and several entries both give null; only a single entry is returned.
		if (jsonDataArray.Data.Count != 1)
		{
			result = null;
		}
		else
		{
			result = jsonDataArray.Data[0];
		}

		return result;
	}
}
