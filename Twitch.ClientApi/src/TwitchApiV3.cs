/*
 * Fetches a channel's viewer list and maps each returned entry to a Viewer with the plain viewer
 * role. It also reports whether a user request succeeded, and wraps one shared request helper for
 * GET and POST calls.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Enums;

public partial class TwitchApiV3
{
	private async Task<IEnumerable<Viewer>> GetViewersAsync(string channelName)
	{
		// The channel name is placed between two fixed string pieces to form the request address.
		string url = Module.o<string>(1791192337) + channelName + Module.q<string>(-1914094646);

		List<EntryRecord> entries = await DoGetAsync<List<EntryRecord>>(url, -1).ConfigureAwait(false);

		List<Viewer> viewers = new List<Viewer>();

		foreach (EntryRecord item in entries)
		{
			Viewer viewer = new Viewer();

			viewer.SetId(item.Id);
			viewer.SetName(item.Name);
			viewer.SetChannel(item.Channel);
			// Each entry gets ViewerRole.Viewer, whatever it held.
			viewer.SetRole(ViewerRole.Viewer);
			viewers.Add(viewer);
		}

		return viewers;
	}

	private async Task<bool> CheckUserAsync(string channelName, string userLogin)
	{
		ApiResponse2 response = await RequestUserAsync(channelName, userLogin).ConfigureAwait(false);

		// A null response counts as a failed check instead of throwing.
		if (response == null)
		{
			return false;
		}

		return response.IsSuccess();
	}

	#region --- DoGet, DoPost, DoRequest ---

	private async Task<T> DoGetRequestAsync<T>(string channelName, JObject payload)
	{
		return await DoRequestAsync<T>(channelName, Module.q<string>(848281246), payload, Module.r<string>(-1455673561)).ConfigureAwait(false);
	}

	private async Task<bool> DoPostRequestAsync(string url, JObject payload)
	{
		// Returns the helper's result typed as bool.
		return await DoRequestAsync<bool>(url, Module.r<string>(1877252115), payload, Module.r<string>(-751252343)).ConfigureAwait(false);
	}

	#endregion
}
