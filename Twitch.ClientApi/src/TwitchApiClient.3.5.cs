/*
 * Most public methods here are thin async wrappers that await a matching helper and return its
 * result unchanged. The others fetch raw JSON and deserialize it with Newtonsoft.
 * FormatAndLoadAsync builds a clip URL from a version number and sends it through
 * SendAuthorizedAsync. The poll methods parse poll JSON, read data.seq_num from each poll, fetch
 * that poll's choices and copy them onto the Poll. GetPollAsync hands its parsed object to
 * LoadPollAsync, while GetPollsAsync repeats the same per-poll steps inline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<PageRecord> GetPageRecordAsync(
		string first,
		string second,
		string third
	)
	{
		return await LoadPageRecordAsync(first, second, third);
	}

	public async Task<List<PageRecord>> GetFilteredRecordsAsync(
		string searchTerm,
		string language,
		string cursor)
	{
		return await LoadFilteredRecordsAsync(searchTerm, language, cursor);
	}

	public async Task<List<PageRecord>> SearchAsync(
		string query,
		string filter,
		string cursor)
	{
		return await LoadSearchResultsAsync(query, filter, cursor);
	}

	public async Task<List<PageRecord>> FetchListAsync(
		string firstPart,
		string route,
		string query)
	{
		return await LoadListAsync(firstPart, route, query);
	}

	public async Task<List<PageRecord>> FetchRecordsAsync(
		string first,
		string second,
		string third,
		string fourth)
	{
		return await LoadRecordsAsync(first, second, third, fourth);
	}

	public async Task<List<GameInfo>> GetGamesAsync()
	{
		return await LoadGamesAsync();
	}

	public async Task<List<GameInfo>> GetGamesByNameAsync(
		string searchTerm)
	{
		return await LoadGamesByNameAsync(searchTerm);
	}

	public async Task<GameInfo> GetGameInfoAsync(
		string gameName)
	{
		return await LoadGameInfoAsync(gameName);
	}

	public async Task<List<GameInfo>> GetGameInfosAsync(
		List<string> gameIds)
	{
		return await LoadGameInfosAsync(gameIds);
	}

	public async Task<AnalyticsPage> FetchAnalyticsPageAsync(
		int limit)
	{
		return await LoadAnalyticsPageAsync(limit);
	}

	public async Task<AnalyticsPage> GetClipPageAsync(
		int limit)
	{
		return await LoadClipPageAsync(limit);
	}

	public async Task<AnalyticsPage> GetClipPageWithRetryAsync(
		int limit)
	{
		return await LoadClipPageWithRetryAsync(limit);
	}

	async Task<AnalyticsPage> FormatAndLoadAsync(
		string suffix,
		int version)
	{
		// The version is appended straight to the base URL with no separator, so version 3 just
		// adds "3" to its end; suffix goes only to SendAuthorizedAsync and never into the URL.
		var url = $"{ApiEndpoints.vanityClipUrl}{version}";
		
		// These using declarations dispose the request, response, stream and reader when the
		// method returns, after the body has been read in full.
		using var request = new HttpRequestMessage(HttpMethod.Get, url);
		using var response = await SendAuthorizedAsync(suffix, request);
		using var responseStream = await response.Content.ReadAsStreamAsync();
		using var responseReader = new StreamReader(responseStream);
		
		return JsonConvert.DeserializeObject<AnalyticsPage>(await responseReader.ReadToEndAsync());
	}

	public async Task<List<Poll>> GetPollsAsync(
		string channelId)
	{
		var polls = new List<Poll>();
		var json = await GetPollsJsonAsync(channelId);
		// JObject.Load consumes a whole object, children included, so only objects not nested
		// inside an already loaded one become polls, whether the JSON is a single object or an
		// array of them.
		using (var reader = new JsonTextReader(new StringReader(json)))
		{
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.StartObject)
				{
					var pollObject = JObject.Load(reader);
					var pollJson = pollObject.ToString(Formatting.None);
					var poll = JsonConvert.DeserializeObject<Poll>(pollJson);
					try
					{
						// If data or seq_num is missing or empty, the poll is added without
						// fetching choices.
						var pollId = (pollObject["data"] as JObject)?["seq_num"]?.Value<string>();
						if (!string.IsNullOrEmpty(pollId))
						{
							var choicesJson = await GetPollChoicesJsonAsync(channelId, pollId);
							using var reader2 = new JsonTextReader(new StringReader(choicesJson));
							// Each object in the choices JSON overwrites poll.choices, so when
							// there are several the last one wins.
							while (reader2.Read())
							{
								if (reader2.TokenType == JsonToken.StartObject)
								{
									var choicesObject = JObject.Load(reader2);
									var choicesText = choicesObject.ToString(Formatting.None);
									var choicesPoll = JsonConvert.DeserializeObject<Poll>(choicesText);
									poll.choices = choicesPoll.choices;
								}
							}
						}
						polls.Add(poll);
					}
					catch (ArgumentNullException exception)
					{
						// An ArgumentNullException thrown in the try block skips polls.Add, so
						// that poll is logged and dropped while the loop goes on to the next
						// object.
						ErrorLog.Write(exception);
						continue;
					}
				}
			}
		}
		return polls;
	}

	public async Task<Poll> GetPollAsync(
		string channelId,
		string pollId)
	{
		var pollJson = await GetPollJsonAsync(channelId, pollId);
		// JObject.Parse needs the whole string to be one object, unlike the token loop in
		// GetPollsAsync, which also accepts an array.
		var pollObject = JObject.Parse(pollJson);
		return await LoadPollAsync(channelId, pollObject);
	}

	public async Task<Poll> LoadPollAsync(string channelId, JObject pollObject)
	{
		var pollJson = pollObject.ToString(Formatting.None);
		var poll = JsonConvert.DeserializeObject<Poll>(pollJson);
		try
		{
			// With no data.seq_num, the poll is returned as deserialized, with no choices request.
			var pollId = (pollObject["data"] as JObject)?["seq_num"]?.Value<string>();
			if (!string.IsNullOrEmpty(pollId))
			{
				var choicesJson = await GetPollChoicesJsonAsync(channelId, pollId);
				using var reader2 = new JsonTextReader(new StringReader(choicesJson));
				while (reader2.Read())
				{
					if (reader2.TokenType == JsonToken.StartObject)
					{
						var choicesObject = JObject.Load(reader2);
						var choicesText = choicesObject.ToString(Formatting.None);
						var choicesPoll = JsonConvert.DeserializeObject<Poll>(choicesText);
						poll.choices = choicesPoll.choices;
					}
				}
			}
			return poll;
		}
		catch (ArgumentNullException exception)
		{
			// Unlike GetPollsAsync, this logs the exception and still returns the poll, keeping
			// whatever choices it held before the failure.
			ErrorLog.Write(exception);
			return poll;
		}
	}
}
