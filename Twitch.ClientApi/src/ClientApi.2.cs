/*
 * Sends the UserCellBadgeUpsellCard operation for one channel login plus extra variables,
 * returning the response's first item or null when empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System;

public partial class ClientApi
{
	internal async Task<Page2> FetchFirstPageAsync(string channelLogin, JObject payload)
	{
		JObject variables = new JObject();
		variables.Add("channelLogin", channelLogin);
		// Merging after the add lets a non-null channelLogin in payload replace the one set above.
		variables.Merge(payload);
		ApiResponse<Page2> ret = await this._SiEyrqPujgChr0RgO6uO3pxBYzL<ApiResponse<Page2>>("UserCellBadgeUpsellCard", variables).ConfigureAwait(false);
		if (ret._JtzivEa1D7HUq4tU2Kn33XBainG.Count > 0)
		{
			return ret._JtzivEa1D7HUq4tU2Kn33XBainG[0];
		}
		return null;
	}
}
