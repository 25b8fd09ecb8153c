/*
 * Builds request URLs from fixed strings plus caller-supplied segments and reports whether a GET
 * through GetSuccessAsync succeeds, or delegates a clip query to QueryClipsAsync.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{
    public async Task<bool> ClipExistsAsync(string endpoint)
    {
        string url = Module.r<string>(-1605283165) + endpoint;
        try
        {
            return await GetSuccessAsync(url).ConfigureAwait(false);
        }
        catch (TwitchApiError error)
        {
            // Only a NotFound error is logged, but any TwitchApiError makes the method return
            // false instead of propagating.
            if (error.ErrorCode == HttpStatusCode.NotFound)
            {
                Log.Error(Module.r<string>(-1640980532));
            }
            return false;
        }
    }

    public async Task<bool> HasClipsAsync(string query)
    {
        // A new empty list is passed on every call, so no state carries over between queries.
        bool result = await QueryClipsAsync(query, new List<string>());
        return result;
    }

    public async Task<bool> CheckUrlAsync(string firstSegment, string secondSegment)
    {
        // The URL is a fixed string, then firstSegment, another fixed string, then secondSegment,
        // with no encoding applied.
        string url = string.Concat(Module.q<string>(-1445462262), firstSegment, Module.p<string>(705042260), secondSegment);
        return await GetSuccessAsync(url).ConfigureAwait(false);
    }
}
