/*
 * Builds request URLs and JSON bodies for several API calls and passes each to the shared
 * RequestAsync helpers, returning either their boolean result or one matched record. Two methods
 * return false or null without sending anything when their first two arguments are equal.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Newtonsoft.Json.Linq;
using Twitch.Common;

public partial class TwitchApiClient
{
	private async Task<bool> IsFollowingAsync(string leftValue, string rightValue)
	{
		if (leftValue == rightValue)
		{
			return false;
		}
		string url = Module.s<string>(1649711057) + leftValue + Module.p<string>(213885105) + rightValue;
		return await RequestAsync(url, (JObject)null).ConfigureAwait(false);
	}

	private async Task<bool> SendLoginRequestAsync(string login, string prefix, string suffix, string key)
	{
		if (string.IsNullOrEmpty(login))
		{
			login = Module.o<string>(-821575087);
		}
		// An empty login first takes one fixed value; any login then absent from _logins falls
		// back to another, so the body carries either a listed login or that fallback.
		if (!((IEnumerable<string>)_logins).Any((string u) => u == login))
		{
			login = Module.s<string>(-309708410);
		}
		string url = Module.s<string>(537391021) + prefix + Module.p<string>(705042260) + suffix;
		JObject body = new JObject();
		body[Module.o<string>(1729228168)] = key;
		body[Module.s<string>(-155395562)] = login;
		return await RequestAsync(url, body).ConfigureAwait(false);
	}

	private async Task<bool> SendFormattedRequestAsync(string firstPart, string secondPart, string thirdPart, string fourthPart, int number)
	{
		// The five values fill format arguments 0 to 4 in order.
		string url = string.Format(Module.p<string>(-887731247), firstPart, secondPart, thirdPart, fourthPart, number);
		return await RequestAsync(url, (JObject)null).ConfigureAwait(false);
	}

	private async Task<UserTimeoutEntry> FindFirstRecordAsync(string key, string name, string suffix, int limit, string label)
	{
		if (key == name)
		{
			return null;
		}
		string url = Module.s<string>(-1524903678) + key + Module.r<string>(1514383699) + suffix;
		JObject query = new JObject();
		// A null name is sent as an empty string.
		query.Add(Module.s<string>(913519383), name ?? "");
		// A zero or negative limit omits the field entirely.
		if (limit > 0)
		{
			query[Module.p<string>(-1801469060)] = limit;
		}
		if (!string.IsNullOrEmpty(label))
		{
			query[Module.o<string>(334965814)] = label;
		}
		JObject body = new JObject();
		body.Add(Module.s<string>(-1045900084), query);
		DataResponse<UserTimeoutEntry> response = await RequestAsync<DataResponse<UserTimeoutEntry>>(url, body).ConfigureAwait(false);
		// Zero or several matches both give null; only a unique match is returned.
		if (response.Data.Count != 1)
		{
			return null;
		}
		return response.Data.First();
	}
}
