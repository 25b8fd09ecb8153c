/*
 * Fetches channel data through a cursor-paged GET loop and reshapes the results. GetPagedAsync
 * follows the "Api-Cursor" response header from page to page and collects each page's Data. The
 * three channel methods build a URL from the channel name and call it with no item cap. They then
 * turn tags into viewers, pick the first entry, or return all entries.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Twitch.Common.Enums;

public partial class PageLoader
{
	private async Task<IEnumerable<Viewer>> GetViewersAsync(string channelName)
	{
		List<Tag> users = await this.GetPagedAsync<Tag>(this.ChannelUrlPrefix + channelName + this.ViewersPathSuffix, -1).ConfigureAwait(false);
		List<Viewer> list = new List<Viewer>();
		foreach (Tag tag in users)
		{
			Viewer item = new Viewer();
			item.SetId(tag.Id);
			item.SetLogin(tag.Login);
			item.SetDisplayName(tag.Display);
			// Every converted tag gets the plain Viewer role.
			item.SetRole(ViewerRole.Viewer);
			list.Add(item);
		}
		return list;
	}

	private async Task<List<T0>> GetPagedAsync<T0>(string baseUrl, int maxItems)
	{
		string text = string.Empty;
		bool moreValues;
		List<T0> _allValues = new List<T0>();
		string startUrl = baseUrl;
		if (startUrl == null)
		{
			startUrl = "";
		}
		string url = startUrl;
		do
		{
			ApiResponse2<List<T0>> response;
			try
			{
				response = await this.GetAsync<ApiResponse2<List<T0>>>(url);
			}
			catch (ApiException2 exception)
			{
				if (exception.GetStatusCode() == HttpStatusCode.InternalServerError)
				{
					// A 500 status ends paging quietly and returns the pages already gathered; any
					// other API error is rethrown.
					return _allValues;
				}
				throw;
			}
			if (response.Headers != null && response.Headers.TryGetValue("Api-Cursor", out text))
			{
				url = baseUrl + this.CursorQueryPrefix + text;
				// A null or empty page stops the loop even when a cursor came back.
				moreValues = response.Data != null && response.Data.Count != 0;
			}
			else
			{
				moreValues = false;
			}
			if (response.Data != null)
			{
				_allValues.AddRange(response.Data);
			}
			else
			{
				Serilog.Log.Debug(this.RestPagedAsync + url);
			}
			// A maxItems below 1 means no cap. The check runs only after whole pages: with a cap
			// of 50 and pages of 40, the loop stops at 80 items.
			if (maxItems >= 1 && _allValues.Count >= maxItems)
			{
				moreValues = false;
			}
		}
		while (!string.IsNullOrEmpty(text) & moreValues);
		return _allValues;
	}

	private async Task<DocumentEntry> GetFirstStreamAsync(string channelName, string queryFilter)
	{
		string query = this.ChannelUrlPrefix + channelName + this.QuerySeparator + queryFilter;
		List<DocumentEntry> entries = await this.GetPagedAsync<DocumentEntry>(query, -1).ConfigureAwait(false);
		DocumentEntry result;
		if (entries.Count > 0)
		{
			DocumentEntry first = entries[0];
			result = first;
		}
		else
		{
			// Null signals that the channel query matched no entries.
			result = null;
		}
		return result;
	}

	public async Task<List<DocumentEntry>> FetchPagesAsync(string channelName)
	{
		string url = this.ChannelUrlPrefix + channelName + this.EntriesPathSuffix;
		return await this.GetPagedAsync<DocumentEntry>(url, -1).ConfigureAwait(false);
	}
}
