/*
 * Thin wrappers over generic request helpers: list a predictions endpoint, fetch one leaderboard
 * page, fetch a resource and index its items by key, and end a prediction. Ending a prediction
 * builds a JSON body property by property, posts it, and returns the first returned prediction or
 * null.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;
using Twitch.Common.Models.Api.Wrappers;

public partial class TwitchApiClient
{
	private async Task<List<ChannelItem>> ListOutcomesAsync()
	{
		return await GetListAsync<ChannelItem>("predictions/channel", -1).ConfigureAwait(false);
	}

	private async Task<LeaderboardResponse> FetchResultAsync(int pageIndex)
	{
		return await GetLeaderboardAsync("channels/channel/coin_totals", pageIndex).ConfigureAwait(false);
	}

	private async Task<T> FetchResourceAsync<T>(string resourcePath)
	{
		return await SendRequestAsync<T>(resourcePath, Module.p<string>(-272089265), null, Module.r<string>(-924324012)).ConfigureAwait(false);
	}

	private async Task<Dictionary<string, BanRecord>> GetDictionaryResultAsync(string keyName)
	{
		Dictionary<string, BanRecord> dictionary = new Dictionary<string, BanRecord>();
		// Dictionary.Add throws on a repeated key, so duplicate item keys fail the whole call.
		foreach (BanRecordItem item in await FetchResourceAsync<List<BanRecordItem>>(keyName).ConfigureAwait(false))
		{
			dictionary.Add(item.Key, item.Value);
		}
		return dictionary;
	}

	private async Task<Prediction> EndPredictionAsync(PredictionEndType endType, string predictionId, Guid channelGuid, Guid? optionalGuid = default(Guid?))
	{
		// The enum name is upper-cased, e.g. Resolved becomes "RESOLVED".
		string status = NormalizeKey(endType.ToString());
		JObject id = CreateJsonObject();
		AddJsonProperty(id, Module.p<string>(1955730417), ToJsonToken(predictionId));
		AddJsonProperty(id, Module.r<string>(-836243579), ToJsonToken(channelGuid.ToString(Module.s<string>(1005509118))));
		AddJsonProperty(id, Module.r<string>(-811077741), ToJsonToken(status));
		if (endType == PredictionEndType.Resolved)
		{
			// A resolved end without an outcome guid falls back to Guid.Empty.
			Guid valueOrDefault = optionalGuid ?? Guid.Empty;
			// The indexer replaces an existing property instead of throwing as Add would.
			SetJsonProperty(id, Module.p<string>(-1697794213), ToJsonToken(valueOrDefault.ToString(Module.p<string>(858308881))));
		}
		List<Prediction> predictions = (await SendJsonAsync<ApiResponse<Prediction>>(Module.r<string>(-1578635800), id).ConfigureAwait(false)).Data;
		Prediction result;
		// An empty data list yields null rather than an exception.
		if (predictions.Count <= 0)
		{
			result = null;
		}
		else
		{
			result = predictions[0];
		}
		return result;
	}

	private static string NormalizeKey(string value)
	{
		return value.ToUpperInvariant();
	}

	private static JObject CreateJsonObject()
	{
		return new JObject();
	}

	private static JToken ToJsonToken(string value)
	{
		// Relies on Json.NET's implicit string-to-JToken conversion.
		return value;
	}

	private static void AddJsonProperty(JObject target, string name, JToken value)
	{
		// JObject.Add throws if the property name is already present.
		target.Add(name, value);
	}

	private static void SetJsonProperty(JObject target, string name, JToken value)
	{
		target[name] = value;
	}
}
