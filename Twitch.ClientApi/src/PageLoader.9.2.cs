/*
 * Builds request URLs by joining values from `Module` lookups with caller-supplied text, then
 * passes them to the shared fetch helpers (`GetJsonAsync`, `GetArticleAsync`, `GetItemsAsync`).
 * Each method is an independent wrapper, and none keeps state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class PageLoader
{
    /// <summary>
    /// Joins in parameter order, so the result is `b` then `a` then `c`.
    /// </summary>
    private static string ConcatThreeParts(string b, string a, string c)
    {
        return b + a + c;
    }

    private static string ConcatKeyPair(string b, string a)
    {
        return b + a;
    }

    private static string ConcatPathPair(string b, string a)
    {
        return b + a;
    }

    private async Task<int> GetTotalCountAsync(string text)
    {
        var url = ConcatThreeParts(Module.LookupUrl<string>(1082580881), text, Module.LookupSuffix<string>(828666926));
        var response = await GetJsonAsync<PagedResponse<List<PageItem2>>>(url).ConfigureAwait(false);
        // When the response has no `TotalCount`, the method returns 0.
        return response.TotalCount.GetValueOrDefault();
    }

    private async Task<List<ItemResponse>> FetchListAsync(
        string firstPart,
        string secondPart,
        string thirdPart)
    {
        // The three parts pass through unchanged, and a looked-up suffix is added as the fourth
        // argument.
        return await GetItemsAsync(firstPart, secondPart, thirdPart, Module.LookupSuffix<string>(1019689519)).ConfigureAwait(false);
    }

    private async Task<Article> FetchItemAsync(string key)
    {
        var url = ConcatKeyPair(Module.LookupBase<string>(-495527319), key);
        return await GetArticleAsync(url).ConfigureAwait(false);
    }

    private async Task<Article> FetchEntryAsync(string key)
    {
        var url = ConcatPathPair(Module.LookupUrl<string>(1079436052), key);
        return await GetArticleAsync(url).ConfigureAwait(false);
    }
}
