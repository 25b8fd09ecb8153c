/*
 * Fetches clips, records, items and a single channel snapshot by handing a URL to shared helpers
 * in this class that return typed responses. The clip and channel paths share one generic fetch,
 * then unwrap the list inside the response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;

public partial class _ugoutZ8pQvyrXUDu39usLD8b57L
{
	private async Task<List<Page>> GetClips(string channelId)
	{
		string url = Module.q<string>(1050881621) + channelId;
		List<Page> clips = new List<Page>();
		ApiResponse<Page> clipsResponse = await _xBX63G6SgnZjIajDGrEOUH2h7OM<ApiResponse<Page>>(url).ConfigureAwait(false);
		// A null list and an empty list are both treated as no clips, so the caller gets the fresh
		// empty list and never null.
		if (clipsResponse._JtzivEa1D7HUq4tU2Kn33XBainG != null && clipsResponse._JtzivEa1D7HUq4tU2Kn33XBainG.Count > 0)
		{
			clips = clipsResponse._JtzivEa1D7HUq4tU2Kn33XBainG;
		}
		return clips;
	}

	public async Task<List<RecordItem>> GetRecords()
	{
		string url = Module.s<string>(-1096554738);
		return await _7aHszbbcdtH2wA6O78n5VLJKLXb<RecordItem>(url, -1).ConfigureAwait(false);
	}

	public async Task<List<_99yoADnBHU03VefMIw1TIqWEXIL>> GetItems(string firstKey, string secondKey, string thirdKey)
	{
		return await _tYiA1qw5WUGcWBPNdfiljKR3Zow(firstKey, secondKey, thirdKey, Module.o<string>(-1126642203)).ConfigureAwait(false);
	}

	public async Task<Snapshot> GetChannel(string url)
	{
		Log.Debug(Module.r<string>(-346430301), url);
		ApiResponse<Snapshot> response = await _xBX63G6SgnZjIajDGrEOUH2h7OM<ApiResponse<Snapshot>>(url).ConfigureAwait(false);
		Snapshot result;
		// Only the first entry is returned, and a missing or empty list yields null.
		if (response._JtzivEa1D7HUq4tU2Kn33XBainG != null && response._JtzivEa1D7HUq4tU2Kn33XBainG.Count > 0)
		{
			result = response._JtzivEa1D7HUq4tU2Kn33XBainG[0];
		}
		else
		{
			result = null;
		}
		return result;
	}
}
