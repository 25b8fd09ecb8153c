using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class PageLoader
{
	public async Task<bool> SavePageAsync(string endpoint, string route, string region, string credential, int attempt)
	{
		// The attempt number is formatted into the URL along with the other arguments.
		string url = string.Format(Module.o<string>(-981431183), new object[] { endpoint, route, region, credential, attempt });
		return await PostRequestAsync(url, null).ConfigureAwait(false);
	}

	public async Task<ModeratorGrant> BuildReportAsync(string currentValue, string previousValue, string pathTail, int itemCount, string filterText)
	{
		// An unchanged value sends no request and returns null, so callers cannot tell this from a
		// rejected change.
		if (currentValue == previousValue)
		{
			return null;
		}
		string url = Module.r<string>(-359291630) + currentValue + Module.s<string>(-680897946) + pathTail;
		JObject body = new JObject();
		// A null previous value is sent as an empty string, so the key is always present in the
		// body.
		body.Add(Module.r<string>(2051536015), (JToken)(previousValue ?? ""));
		if (itemCount > 0)
		{
			body[Module.s<string>(909294238)] = (JToken)itemCount;
		}
		if (!string.IsNullOrEmpty(filterText))
		{
			body[Module.s<string>(518983685)] = (JToken)filterText;
		}
		JObject payload = new JObject();
		payload.Add(Module.q<string>(-552762052), body);
		ApiResponse3<ModeratorGrant> response = await PostRequestAsync<ApiResponse3<ModeratorGrant>>(url, payload).ConfigureAwait(false);
		// Anything other than exactly one returned entry, including an empty list, yields null
		// rather than picking one.
		if (response.Data.Count != 1)
		{
			return null;
		}
		return response.Data.First();
	}

	public async Task<bool> CheckUrlAsync(string urlPath)
	{
		string url = Module.s<string>(-982807370) + urlPath;
		try
		{
			return await RequestExistsAsync(url).ConfigureAwait(false);
		}
		catch (ApiException exception)
		{
			// Every API error returns false, but only a not-found status is logged.
			if (exception.GetStatusCode() == HttpStatusCode.NotFound)
			{
				Log.Error(Module.p<string>(-1680404851));
			}
			return false;
		}
	}

	public async Task<bool> FetchGroupAsync(string listName)
	{
		return await LoadGroupAsync(listName, new List<string>());
	}
}
