/*
 * Builds request URLs by joining strings fetched from Module with caller arguments, then fetches
 * them through helpers of this partial class and shapes the results.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class PageLoader {
  public async Task<List<ItemResponse>> FetchItemResponsesAsync(string partOne, string partTwo, string partThree) {
    return await FetchItemsAsync(partOne, partTwo, partThree, Module.LookupPrefix<string>(-420450671)).ConfigureAwait(false);
  }

  public async Task<List<Record2>> CollectPagesAsync(string suffix) {
    var result = new List<Record2>();
    var url = Concatenate(Module.LookupSeparator<string>(-1260395112), suffix);

    var response = await GetJsonAsync<ApiResponse<Record2>>(url).ConfigureAwait(false);
    // An empty Data leaves the returned list empty, not null.
    if (response.Data.Count > 0) {
      result.AddRange(response.Data);
    }

    return result;
  }

  public async Task<PageItem4> FetchSinglePageAsync(string first, string second) {
    var url = BuildPageUrl(Module.LookupPrefix<string>(-762910993), first, Module.LookupInfix<string>(-122804262), second);

    var items = await GetListAsync<PageItem4>(url, -1).ConfigureAwait(false);
    // Null is returned when the list is null or empty, and also when it holds two or more items.
    if (items != null && items.Count == 1) {
      return items[0];
    }

    return null;
  }

  private static string Concatenate(string first, string second) {
    return first + second;
  }

  /// <summary>
  /// Parts are joined as given, with no separators or escaping added.
  /// </summary>
  private static string BuildPageUrl(string prefix, string first, string infix, string second) {
    return prefix + first + infix + second;
  }
}
