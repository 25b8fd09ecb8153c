/*
 * Four private helpers build a request key from fixed prefix and suffix constants around the
 * caller's key, fetch it through the shared GetData or GetList calls, and return only the first
 * item, or the type's default when nothing comes back.
 */
using System.Linq;

public partial class ApiClient
{
	private async System.Threading.Tasks.Task<CachedPage> GetCachedPage(string keyHead, string keyTail)
	{
		// The separator sits between the two parts, so keyHead "a" and keyTail "b" give
		// CachedPagePrefix + "a" + CachedPageSeparator + "b".
		DataResponse<CachedPage> response = await GetData<DataResponse<CachedPage>>(CachedPagePrefix + keyHead + CachedPageSeparator + keyTail).ConfigureAwait(continueOnCapturedContext: false);
		return response.Data.FirstOrDefault();
	}

	private async System.Threading.Tasks.Task<ChannelFollower> GetFirstFollower(string key)
	{
		// ConfigureAwait(false) lets the continuation run without returning to the caller's
		// captured context.
		PagedResponse<System.Collections.Generic.List<ChannelFollower>> response = await GetData<PagedResponse<System.Collections.Generic.List<ChannelFollower>>>(FollowerPrefix + key + FollowerSuffix).ConfigureAwait(continueOnCapturedContext: false);
		return response.Data.FirstOrDefault();
	}

	private async System.Threading.Tasks.Task<DataBlock> GetFirstBlock(string key)
	{
		PagedResponse<System.Collections.Generic.List<DataBlock>> response = await GetData<PagedResponse<System.Collections.Generic.List<DataBlock>>>(BlockPrefix + key + BlockSuffix).ConfigureAwait(continueOnCapturedContext: false);
		return response.Data.FirstOrDefault();
	}

	private async System.Threading.Tasks.Task<PageSummary> GetPageSummary(string key)
	{
		System.Collections.Generic.List<PageSummary> summaries = await GetList<PageSummary>(SummaryPrefix + key, -1).ConfigureAwait(continueOnCapturedContext: false);
		// An empty list returns null here instead of throwing at summaries[0].
		if (summaries.Count > 0)
		{
			return summaries[0];
		}
		return null;
	}
}
