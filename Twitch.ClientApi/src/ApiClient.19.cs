/*
 * Builds request URLs by joining key strings with caller-supplied ids, fetches typed lists through
 * GetList, and either returns the list as is or reduces it to one item.
 */
using Newtonsoft.Json;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class ApiClient
{
	public async Task<ListItem> GetListItemAsync(string primaryId, string secondaryId)
	{
		// Both ids form a single value joined by "+", so ids "a" and "b" give key=a+b.
		string url = _DA69DkFfTiGKKZwtBHloJE4KSgM._gj3T81BhXKiiKsTxQel7rjw5bMR() + "=" + primaryId + "+" + secondaryId;
		List<ListItem> list = await GetList<ListItem>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
		// Yields the first element, or null when the list is empty; any further elements are
		// ignored.
		return (list.Count <= 0) ? null : list[0];
	}

	public async Task<List<ListItem>> GetListItemsAsync(string primaryId)
	{
		// Uses the same key as GetListItemAsync but with only primaryId as the value.
		string url = _DA69DkFfTiGKKZwtBHloJE4KSgM._gj3T81BhXKiiKsTxQel7rjw5bMR() + "=" + primaryId;
		return await GetList<ListItem>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
	}

	public async Task<List<ChatChoice>> GetChatChoicesAsync(string pageToken)
	{
		string url = _DA69DkFfTiGKKZwtBHloJE4KSgM._PYj17p7W4LO79CusIZmIGFL9Isg() + "=" + pageToken;
		return await GetList<ChatChoice>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
	}

	public async Task<ChannelPointsRedemption> GetRedemptionAsync(string primaryId, string secondaryId, string ownerId)
	{
		// Three key=value pairs are joined with "&", one per id.
		string url = _DA69DkFfTiGKKZwtBHloJE4KSgM._gj3T81BhXKiiKsTxQel7rjw5bMR() + "=" + primaryId + "&" + _DA69DkFfTiGKKZwtBHloJE4KSgM._sJ1w69ME9TFOwi0epkBGmzzkCHRB() + "=" + secondaryId + "&" + _DA69DkFfTiGKKZwtBHloJE4KSgM._2Tc9LmvEXEJsvphNIe6k3tszimZ() + "=" + ownerId;
		List<ChannelPointsRedemption> list = await GetList<ChannelPointsRedemption>(url, -1).ConfigureAwait(continueOnCapturedContext: false);
		// Only an exact single match is returned; zero or several results give null.
		return (list.Count == 1) ? list[0] : null;
	}
}
