/*
 * Private async helpers that fetch and shape Viewer lists. One reads a Snapshot response at a path
 * and returns its list, or null when the list is empty. One joins logins into a query string and
 * hands the built path to another fetch helper. One wraps a per-viewer lookup with debug logging.
 * One requests items for a channel and maps each item to a new Subscriber viewer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Enums;

public partial class ApiClient
{
    private async Task<IEnumerable<Viewer>> ExtractItemsAsync(string path)
    {
        ApiResponse<Snapshot> response = await _xBX63G6SgnZjIajDGrEOUH2h7OM<ApiResponse<Snapshot>>(path).ConfigureAwait(false);
        // An empty list is turned into null after logging the path, so callers must check for null
        // rather than for an empty result.
        if (response._JtzivEa1D7HUq4tU2Kn33XBainG.Count > 0)
        {
            return response._JtzivEa1D7HUq4tU2Kn33XBainG;
        }

        Log.Debug(Module.o<string>(610074482), path);
        return null;
    }

    private async Task<IEnumerable<Viewer>> ParseViewersAsync(IEnumerable<string> logins)
    {
        // TrimStart removes any leading '&' left at the start of the joined query.
        string query = string.Join(Module.r<string>(-298135074), logins).TrimStart('&');
        string requestPath = Module.r<string>(-973916347) + query;
        return await _uX6TfnVZiAIoHMkezN1sWph9aoc(requestPath).ConfigureAwait(false);
    }

    private async Task<List<Viewer>> LoadViewersAsync(Viewer viewer)
    {
        List<Viewer> viewers = await _2ndJjoYzzuXwc7OeJ2SJ3NO0wrk(viewer).ConfigureAwait(false);
        // A null lookup result is logged and passed on unchanged as null.
        if (viewers == null)
        {
            Log.Debug(Module.o<string>(1281515895) + viewer._M1qsebXQq597wrmsYk2zHQrIqFb() + Module.r<string>(-1938905934));
            return null;
        }

        Log.Debug(Module.r<string>(1728716078), viewer._M1qsebXQq597wrmsYk2zHQrIqFb(), viewers.Count);
        return viewers;
    }

    private async Task<IEnumerable<Viewer>> BuildViewersAsync(string channel)
    {
        string requestPath = Module.s<string>(-1687787459) + channel + Module.p<string>(956491115);
        List<PageItem> items = await _7aHszbbcdtH2wA6O78n5VLJKLXb<PageItem>(requestPath, -1).ConfigureAwait(false);
        List<Viewer> viewers = new List<Viewer>();
        foreach (PageItem item in items)
        {
            Viewer viewer = new Viewer();
            viewer._oUOIxNNDU1rMhPLxbBKjVTj4mjx(item._J6K0ox4BPo5HfBPsyf2n9cFBAwz);
            viewer._H1UdyhZFv9JhZ7Nsd5IPOJqsTjX(item._ST2NGZ6CWPt183fbrFfGPR2FoXl);
            viewer._NUkzTTobi914G3C7IWyBhT5kpP0(item._6lW5UkiDo8xcpkm0g22zwMsWCe0);
            // Every viewer built here gets the Subscriber role, whatever the item holds.
            viewer._LiDIBgaLTe93t8tf4HjsmpLSdaQ(ViewerRole.Subscriber);
            viewers.Add(viewer);
        }

        return viewers;
    }
}
