using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class PageLoader
{
    public async Task<ChatSettings> GetSingleChatSettings(string prefix, string suffix)
    {
        string url = Module.LookupUrl<string>(-931518682) + prefix + Module.LookupUrl<string>(-862332444) + suffix;
        List<ChatSettings> response = await _xxsAg8M2NnVeLCtX4Mx4tnENh8L<ChatSettings>(url, -1).ConfigureAwait(false);
        // Exactly one record counts as a match. An empty list and several records both return
        // null, so callers cannot tell an absent record from an ambiguous one.
        if (response.Count == 1)
        {
            return response[0];
        }
        return null;
    }

    public async Task<List<PageItem3>> GetPageItems(string prefix)
    {
        string url = Module.LookupUrl<string>(2004991427) + prefix;
        List<PageItem3> response = await _xxsAg8M2NnVeLCtX4Mx4tnENh8L<PageItem3>(url, -1).ConfigureAwait(false);
        return response;
    }

    public async Task<List<string>> GetDisplayNames(string prefix)
    {
        string url = Module.o<string>(-60744477) + prefix + Module.LookupSeparator<string>(-188972148);
        List<_ecriaPPqX0PIL9xRdh9kRNLAJBK> response = await _xxsAg8M2NnVeLCtX4Mx4tnENh8L<_ecriaPPqX0PIL9xRdh9kRNLAJBK>(url, -1).ConfigureAwait(false);
        // Several records may give the same display name, so repeats are dropped.
        return response.Select(ProjectionCache.Instance.GetDisplayName).Distinct().ToList();
    }

    public async Task<List<CacheEntry>> GetIncompleteEntries(string prefix)
    {
        string url = Module.LookupPrefix<string>(1081241086) + prefix + Module.o<string>(-1907709161);
        List<_ecriaPPqX0PIL9xRdh9kRNLAJBK> response = await _xxsAg8M2NnVeLCtX4Mx4tnENh8L<_ecriaPPqX0PIL9xRdh9kRNLAJBK>(url, -1).ConfigureAwait(false);
        // Filtering runs before conversion, so only incomplete entries are converted. Duplicates
        // are removed after conversion.
        return response.Where(ProjectionCache.Instance.IsIncomplete).Select(ProjectionCache.Instance.ToModel).Distinct().ToList();
    }
}
