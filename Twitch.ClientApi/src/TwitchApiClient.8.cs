/*
 * Sends three requests through the partial client: creating a clip, subscribing to events, and
 * getting a guest session. Each one builds a path, posts it with PostAsync or
 * PostWithoutBodyAsync, and unwraps the response. Clip creation then fetches the new clip with
 * GetAsync, using the id from the create response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Exceptions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    /// <summary>
    /// Creates a clip and returns its data, or null if the api refuses it
    /// </summary>
    public async Task<ClipData> CreateClipAsync(string clipSlug)
    {
        var path = Module.s<string>(390959913) + clipSlug;

        // Only TwitchApiError is caught and turned into null; other exceptions from the post or
        // the fetches still propagate.
        try
        {
            var created = await PostAsync<ApiResponse3<ClipCreated>>(path, new JObject()).ConfigureAwait(false);

            // An empty Data list means no clip was created, so the method falls through to return
            // null.
            if (created.Data.Count > 0)
            {
                var clipUrl = Module.q<string>(-568042498) + created.Data[0].Id;

                var clips = await GetAsync<ApiResponse3<ClipData>>(clipUrl);

                // the clip may not be available right away
                if (clips.Data.Count == 0)
                {
                    // There is one retry after 15 seconds; if the second fetch is still empty, the
                    // method returns null.
                    await Task.Delay(TimeSpan.FromSeconds(15));
                    clips = await GetAsync<ApiResponse3<ClipData>>(clipUrl).ConfigureAwait(false);
                }

                return clips.Data.Count > 0 ? clips.Data[0] : null;
            }

            return null;
        }
        catch (TwitchApiError)
        {
            return null;
        }
    }

    public async Task<EventSubResponse> SubscribeEventSubAsync(string clientIdValue, string userLogin, Dictionary<string, string> parameters, string accessToken)
    {
        var path = Module.q<string>(-1274836094);

        var input = new JObject();
        input[Module.s<string>(13675351)] = clientIdValue;
        input[Module.s<string>(1609780237)] = userLogin;
        // The parameters dictionary becomes a nested JSON object, so each key/value pair becomes a
        // string property.
        input[Module.o<string>(-1353732240)] = JObject.FromObject(parameters);

        var trans = new JObject();
        trans[Module.r<string>(956363588)] = Module.s<string>(-973019373);
        trans[Module.q<string>(-490104891)] = accessToken;

        // The token object is nested under its own key in the request body, beside the id, login
        // and parameter fields.
        input[Module.s<string>(1232495675)] = trans;

        return await PostAsync<EventSubResponse>(path, input).ConfigureAwait(false);
    }

    public async Task<GuestSession> GetGuestSessionAsync(string clientId, string clientSecret)
    {
        var path = Module.r<string>(1304224323) + clientId + Module.s<string>(-392705373) + clientSecret;

        var response = await PostWithoutBodyAsync<ApiResponse3<GuestSession>>(path).ConfigureAwait(false);

        // FirstOrDefault returns null when Data is empty instead of throwing.
        return response.Data.FirstOrDefault();
    }
}
