/*
 * Fetches colour values for a login with a GQL query and returns each result item's Color in
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    public async Task<List<string>> GetUserColor(string login)
    {
        var query = Module.s<string>(-873034037) + login + Module.s<string>(463355281);
        var result = await MakeMultiGQLCall<ApiItem2>(query, -1).ConfigureAwait(false);
        return result.Select(x => x.Color).ToList();
    }

}
