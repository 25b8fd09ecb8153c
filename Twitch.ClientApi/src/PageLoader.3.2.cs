/*
 * Builds request URLs from looked-up string fragments plus caller values, then sends them through
 * the class's shared request helpers. A ban is posted as a nested JSON body and read back as a
 * single item, while the existence and flag checks return the result of a URL check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class PageLoader
{
	#region Public Methods

	public async Task<ModerationBan> BanUserAsync(string channelId, string userId, int duration, string reason)
	{
		// Matching ids return null before any request is sent.
		if (channelId == userId)
			return null;

		var url = Module.LookupBase<string>(-1484671508) + channelId + Module.LookupUrl<string>(-862332444) + channelId;

		//Construct our inner data for the request
		var innerData = new JObject();
		innerData.Add(Module.LookupPrefix<string>(1649444294), userId ?? "");
		// Duration and reason are added only when set, so a zero or negative duration leaves that
		// key out.
		if (duration > 0)
			innerData[Module.LookupUrl<string>(254515205)] = duration;
		if (!string.IsNullOrEmpty(reason))
			innerData[Module.LookupUrl<string>(480400598)] = reason;

		//Construct our json obj to contain our inner data
		var obj = new JObject();
		obj.Add(Module.LookupBase<string>(16929478), innerData);

		var response = await PostJsonAsync<ApiResponse<ModerationBan>>(url, obj).ConfigureAwait(false);
		// Any count other than exactly one returned item, including none, yields null.
		if (response.Items.Count == 1)
			return response.Items.First();
		return null;
	}

	public async Task<bool> ResourceExistsAsync(string name)
	{
		var path = Module.LookupUrl<string>(2061598349) + name;

		try
		{
			return await CheckUrlAsync(path).ConfigureAwait(false);
		}
		catch (ApiException e)
		{
			// Any ApiException yields false, but only a not-found status is logged first.
			if (e.GetStatusCode() == HttpStatusCode.NotFound)
				Log.Error(Module.LookupText<string>(-1155782975));
			return false;
		}
	}

	public async Task<bool> QueryFlagAsync(string query)
	{
		return await QueryWithKeysAsync(query, new List<string>());
	}

	public async Task<bool> GetFlagAsync(string host, string route)
	{
		var url = Module.LookupBase<string>(-717495339) + host + Module.LookupPrefix<string>(-1119166702) + route;

		return await CheckUrlAsync(url).ConfigureAwait(false);
	}

	#endregion
}
