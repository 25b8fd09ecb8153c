/*
 * Fetches chat badge data for a client id with a GET to the chat-assets URL, then deserializes the
 * response body with Json.NET directly into a list of Page objects.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.ClientApi.Core;
using Twitch.Common.Enums;
using Twitch.Common.Utilities;

public partial class TwitchApi
{
	#region GetUserChatBadge
	public async Task<List<Page>> GetChatBadgesAsync(string clientId)
	{
		List<Page> badges;

		var url = $"{TwitchUrl.ChatAssets}={clientId}";
		var response = await SendApiRequestAsync(RequestMethod.Get, url)
			.ConfigureAwait(false);

		string responseData;
		// The using block disposes the response content once its body has been read into a string.
		using (var content = response.Content)
			responseData = await content.ReadAsStringAsync()
				.ConfigureAwait(false);

		badges = JsonConvert.DeserializeObject<List<Page>>(responseData);

		return badges;
	}
	#endregion GetUserChatBadge
}
