/*
 * Builds a tmi.twitch.tv group URL for a channel and fetches chatters through HandleGet, returning
 * them raw or copied into Viewer objects.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Twitch.Common.Enums;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class PageLoader {
    private async Task<List<ChattersResponseInChatters>> GetChatters(string query) {
        // URL-encoding stops spaces or slashes in the query from altering the request path.
        var url = $"https://tmi.twitch.tv/group/user/{WebUtility.UrlEncode(query)}";

        var response = await HandleGet<ChattersResponseInChatters>(url, -1).ConfigureAwait(false);

        return response;
    }

	private async Task<List<Viewer>> GetChattersV2(string channelName) {
		// A null or empty name returns an empty list without sending any request.
		if (String.IsNullOrEmpty(channelName)) return new List<Viewer>();

		var url = $"https://tmi.twitch.tv/group/user/{channelName}";

		var response = await HandleGet<ApiViewer>(url, 100);
		var results = new List<Viewer>();

		foreach (var item in response) {
			var viewer = new Viewer();
			viewer.Id = item.Id;
			viewer.Login = item.Login;
			viewer.Name = item.Name;
			// Only Id, Login and Name are copied; Role is always set to Viewer.
			viewer.Role = ViewerRole.Viewer;
			results.Add(viewer);
		}

		return results;
	}
}
