/*
 * Looks up user, channel and viewer-summary records and a list of chat users for a username,
 * inserting the username between looked-up string pieces to build each request URL. User and
 * channel lookups unwrap a response whose data is a list and take its first entry. Viewer-summary
 * and chat-user lookups use GetListAsync instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Enums;

public partial class PageLoader
{
	#region Users

	public async Task<PageItem2> GetUser(string username)
	{
		var url = Module.LookupBase<string>(-1797602140) + username + Module.LookupSeparator<string>(-1140622977);
		var response = await GetResponseAsync<ApiResponse<List<PageItem2>>>(url).ConfigureAwait(false);
		// If the data list is empty, FirstOrDefault yields the default value rather than throwing.
		return response.Data.FirstOrDefault();
	}
	#endregion Users
	#region Channels
	public async Task<ChannelEntry> GetChannel(string username)
	{
		var url = Module.LookupPrefix<string>(1081241086) + username + Module.LookupText<string>(828666926);
		var response = await GetResponseAsync<ApiResponse<List<ChannelEntry>>>(url).ConfigureAwait(false);
		return response.Data.FirstOrDefault();
	}
	#endregion Channels
	#region ViewerSummary
	public async Task<ViewerSummary> GetViewerSummary(string username)
	{
		var url = Module.LookupBase<string>(1793868830) + username;
		var response = await GetListAsync<ViewerSummary>(url, -1).ConfigureAwait(false);
		// Checking for an empty list keeps response[0] from throwing; callers get null instead.
		if (response.Count == 0)
		{
			return null;
		}
		return response[0];
	}
	#endregion ViewerSummary

	#region ChatUsers
	public async Task<IEnumerable<BatchResponse>> GetChatUsers(string username)
	{
		var url = Module.LookupSeparator<string>(-1140461260) + username + Module.LookupBase<string>(-1359134683);
		var response = await GetListAsync<PageItem>(url, -1).ConfigureAwait(false);
		List<BatchResponse> results = new List<BatchResponse>();
		// Each chat entry becomes a new BatchResponse, so an empty response gives an empty result
		// list.
		foreach (PageItem chatuser in response)
		{
			BatchResponse user = new BatchResponse();

			user.SetDisplayName(chatuser.DisplayName);
			user.SetUserName(chatuser.UserName);
			user.SetChannelName(chatuser.ChannelName);
			// Every copied entry is marked as a chatter, whatever the source item holds.
			user.SetViewerRole(ViewerRole.Chatter);

			results.Add(user);
		}
		return results;
	}
	#endregion ChatUsers
}
