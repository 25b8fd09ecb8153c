/*
 * Builds request URLs by splicing caller-supplied segments between Module-supplied strings, then
 * awaits GetListAsync or GetResultAsync without resuming on the captured context. The prediction
 * and item methods differ only in how many segments they splice and how they reduce the returned
 * list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Common;

public partial class TwitchApiClient
{
    public async Task<List<Prediction>> PredictionListFetch(string Path)
    {
        string url = Module.p<string>(-748919380) + Path + Module.o<string>(-212574371);
        return (await GetListAsync<Prediction>(url, -1).ConfigureAwait(false));
    }

    public async Task<Prediction> FirstPredictionFetch(string Prefix, string Suffix)
    {
        string url = Module.q<string>(952646591) + Prefix + Module.r<string>(800436359) + Suffix;
        List<Prediction> predictions = await GetListAsync<Prediction>(url, -1).ConfigureAwait(false);
        // An empty list yields null instead of throwing; when several predictions come back, only
        // the first is kept.
        return (predictions.Count > 0 ? predictions[0] : null);
    }

    public async Task<ApiItem2> SingleItemFetch(string Prefix, string Middle, string Suffix)
    {
        string url = string.Concat(new[] { Module.o<string>(-565148255), Prefix, Module.r<string>(75205763), Middle, Module.p<string>(1135426848), Suffix });
        List<ApiItem2> items = await GetListAsync<ApiItem2>(url, -1).ConfigureAwait(false);
        // Unlike FirstPredictionFetch, both zero and two or more results yield null, so callers
        // cannot tell an empty reply from an ambiguous one.
        return (items.Count == 1 ? items[0] : null);
    }

    public async Task<List<ApiItem2>> ItemListFetch(string Part1, string Part2, string Part3, string Part4)
    {
        string url = string.Concat(new[] { Module.o<string>(-565148255), Part1, Module.s<string>(1027669606), Part2, Module.o<string>(-340787787), Part3, Module.p<string>(2045262696), Part4, Module.p<string>(-1750743515) });
        return (await GetListAsync<ApiItem2>(url, -1).ConfigureAwait(false));
    }

    public async Task<ApiResult> ResultFetch()
    {
        return (await GetResultAsync(Module.p<string>(-2018904446)).ConfigureAwait(false));
    }
}
