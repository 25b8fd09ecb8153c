/*
 * Three private async helpers on the partial client build requests and unwrap their responses. The
 * first assembles a nested JSON body from a session id, event type, condition dictionary and
 * secret, then posts it. The second puts a client id and secret into a URL and returns the first
 * data item, or null if there is none. The third posts an empty object, fetches the created item
 * by its returned id with one delayed retry, and turns TwitchApiError into null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Twitch.Common.Exceptions;
using Twitch.Common.Extensions;
using Twitch.Common.Models.Api;
using Twitch.Common.Services;
using Twitch.Common.Services.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
	private async Task<EventSubResponse> EventSubStateMachine3(string sessionId, string eventType, Dictionary<string, string> condition, string transportSecret)
	{
		var body = new JObject();
		body[Module.o<string>(1904668193)] = sessionId;
		body[Module.o<string>(-379427613)] = eventType;
		// Each dictionary pair becomes a property of a nested object.
		body[Module.p<string>(723870448)] = JObject.FromObject(condition);
		var transport = new JObject();
		transport[Module.o<string>(-876725606)] = Module.o<string>(-7902019);
		transport[Module.s<string>(1873090034)] = transportSecret;
		// The transport object is filled before it is attached to the body.
		body[Module.o<string>(538546613)] = transport;
		var url = Module.o<string>(216171658);
		return await PostJsonAsync<EventSubResponse>(url, body).ConfigureAwait(false);
	}

	/// <summary>
	/// Get Twitch guest session
	/// </summary>
	private async Task<GuestSession> GuestSessionStateMachine2(string clientId, string clientSecret)
	{
		// The id and secret are joined into the URL as they are, with no encoding.
		var url = Module.o<string>(-827574967) + clientId + Module.s<string>(1528973070) + clientSecret;
		var response = await SendRequestAsync<ApiResponse<GuestSession>>(url).ConfigureAwait(false);
		// An empty data list gives null.
		return response.Data.FirstOrDefault();
	}

	/// <summary>
	/// Create a clip for the broadcaster and return its data
	/// </summary>
	private async Task<ClipData> ClipCreateStateMachine(string broadcasterId)
	{
		ClipData clipData = null;
		var createUrl = Module.s<string>(683012800) + broadcasterId;
		try
		{
			var created = await PostJsonAsync<ApiResponse<ClipCreated>>(createUrl, new JObject()).ConfigureAwait(false);
			if (created.Data.Count > 0)
			{
				var clip = created.Data[0];
				var createdClipId = Module.q<string>(-1023238507) + clip.Id;
				var clips = await GetAsync<ApiResponse<ClipData>>(createdClipId);
				// An empty first lookup gets one retry after 15 seconds; if the retry is also
				// empty, the result is null.
				if (clips.Data.Count == 0)
				{
					await Task.Delay(TimeSpan.FromSeconds(15));
					clips = await GetAsync<ApiResponse<ClipData>>(createdClipId).ConfigureAwait(false);
				}
				clipData = clips.Data.Count > 0 ? clips.Data[0] : null;
			}
		}
		catch (TwitchApiError)
		{
			clipData = null;
		}
		return clipData;
	}
}
