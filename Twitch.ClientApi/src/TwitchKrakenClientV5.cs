/*
 * Builds request URLs by appending a key or path to a string from Module, then passes them to
 * shared helpers that return a page, page entries or cache items. GetPageByKeyAsync and
 * LoadPageAsync differ only in where the prefix comes from.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class TwitchKrakenClientV5
{
	public async Task<Page> GetPageByKeyAsync(string key)
	{
		string url = Module.p<string>(1886376339) + key;
		return await _Aydz9maGvOC3snSIPOtjREcWZKH(url).ConfigureAwait(false);
	}

	private async Task<Page> LoadPageAsync(string path)
	{
		string url = Module.r<string>(1329732211) + path;
		return await _Aydz9maGvOC3snSIPOtjREcWZKH(url).ConfigureAwait(false);
	}

	public async Task<List<PageEntry>> GetPageEntriesAsync(List<PageEntry> excluded = null)
	{
		string url;

		url = Module.p<string>(2082297771);
		List<PageEntry> entries = await _HDz0J5AU3ydX6Vul9BYZfP2AGmR<PageEntry>(url, -1).ConfigureAwait(false);
		if (excluded != null)
		{
			// Except keeps only entries not equal to any excluded one under PageEntry's equality,
			// and it also drops duplicates. For example, [A, A, B] minus [B] gives [A].
			entries = entries.Except(excluded).ToList();
		}
		return entries;
	}

	public async Task<List<CacheItem>> GetCacheItemsAsync()
	{
		List<CacheItem> collected = new List<CacheItem>();
		string text = Module.s<string>(1869451239);
		Envelope<CacheItem> obj = await _hiLAilVZmhaRGSeDw4zlBNJPNrK<Envelope<CacheItem>>(text).ConfigureAwait(false);
		if (obj._ZEgceyP2ID8mGv8bYF1XEobhaOC.Count > 0)
		{
			collected.AddRange(obj._ZEgceyP2ID8mGv8bYF1XEobhaOC);
		}
		return collected;
	}
}
