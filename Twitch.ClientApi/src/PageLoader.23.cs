/*
 * Existence checks report whether QueryAsync returns a non-null item, each placing its flag in a
 * different argument slot; LoadFirstPageAsync fetches a list by key and returns its first entry.
 */
using System.Linq;
using System.Threading.Tasks;

public partial class PageLoader
{
	public async Task<bool> PageExistsAsync(string key, bool includeHidden, int pageSize)
	{
		Item3 item = await QueryAsync(key, includeHidden, pageSize, null, null, null, null, null, null, null).ConfigureAwait(false);
		return item != null;
	}

	public async Task<bool> PageCheckAsync(string pageName, bool includeHidden)
	{
		Item3 item = await QueryAsync(pageName, null, null, null, null, null, null, null, includeHidden, null).ConfigureAwait(false);
		return item != null;
	}

	public async Task<bool> ExistsAsync(string pageName, bool lastOption)
	{
		Item3 item = await QueryAsync(pageName, null, null, null, null, null, null, null, null, lastOption).ConfigureAwait(false);
		return item != null;
	}

	public async Task<PageItem> LoadFirstPageAsync(string key)
	{
		string path = "UNREADABLE" + key;
		try
		{
			ApiResponse3<PageItem> response = await GetJsonAsync<ApiResponse3<PageItem>>(path).ConfigureAwait(false);
			// A null or empty Items list both give null here.
			return response.Items?.FirstOrDefault();
		}
		catch (LoadException)
		{
		}
		// This is reached only when a LoadException was swallowed; any other exception still
		// propagates to the caller.
		return null;
	}
}
