/*
 * Wraps Twitch "kraken" REST endpoints for follows, favorites, stream lookups, channel lookups and
 * highlight markers, opening a new HttpClient for each call. Apart from the first method, which
 * takes its credentials as arguments, every request reads the Client-ID and access token from the
 * static TwitchClient members, so those must be set before calling. Most methods turn the HTTP
 * status into a bool and log through a Serilog context for this class. Several of them catch any
 * exception, log its message and return false or an empty list instead of throwing.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Net.Http;
using Newtonsoft.Json;
using Serilog;
using Twitch.Common;
using Twitch.ClientApi;

public partial class TwitchChannelApi {
  /// <summary>
  /// Collects the current user's followed channels. It returns null if the user request or the
  /// first follows request fails; otherwise it returns a message whose Channels list holds every
  /// page gathered before paging stopped.
  /// </summary>
  public async Task<ModeratorMessage> GetRecordAsync(string clientId, string accessToken) {
    ILogger logger = Log.ForContext<TwitchChannelApi>(); logger.Information("TWITCH API fetching followed channels"); using (HttpClient httpClient = new HttpClient()) {
      httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
      httpClient.DefaultRequestHeaders.Add("Client-ID", clientId);
      // This user request is made only to read the "_links.follows" URL from its JSON, which the
      // next request uses.
      HttpResponseMessage userResponse = await httpClient.GetAsync("https://api.twitch.tv/kraken/user");
      if (!userResponse.IsSuccessStatusCode)
        return null;
      string userJson = await userResponse.Content.ReadAsStringAsync();
      // The follows link from the user object gets "?limit=200" appended, so the first page asks
      // for up to 200 entries.
      HttpResponseMessage followsResponse = await httpClient.GetAsync(((JObject)JsonConvert.DeserializeObject(userJson))["_links"]["follows"].ToString() + "?limit=200");
      if (!followsResponse.IsSuccessStatusCode)
        return null;
      string followsJson = await followsResponse.Content.ReadAsStringAsync();
      JArray follows = (JArray)((JObject)JsonConvert.DeserializeObject(followsJson))["follows"];
      ModeratorMessage message = new ModeratorMessage() {
        Channels = new List<FollowedChannel>()
      };
      // Paging stops on an empty "follows" array, on the cap below, or on a failed page request.
      while (follows.Count > 0) {
        message.Channels.AddRange(new TwitchFollowedChannelList(follows).Channels);
        // The cap is checked after each page is added, so the list can go past 600; for example,
        // pages of 200 stop at exactly 600, while pages of 250 stop at 750.
        if (message.Channels.Count >= 600)
          break;
        // Both limit and offset are set to the running count: after a first page of 200 channels,
        // the next URL carries limit=200&offset=200.
        HttpResponseMessage pageResponse = await httpClient.GetAsync(string.Concat(new object[] {
          "https://api.twitch.tv/kraken/user/follows/channels",
          "?limit=",
          message.Channels.Count,
          "&offset=",
          message.Channels.Count,
          "&on_site=",
          0,
          "&sortby=",
          "created_at"
        }));
        // A failed page ends paging, and the channels already gathered are still returned.
        if (!pageResponse.IsSuccessStatusCode)
          break;
        followsJson = await pageResponse.Content.ReadAsStringAsync();
        follows = (JArray)((JObject)JsonConvert.DeserializeObject(followsJson))["follows"];
      }
      logger.Information(string.Format("TWITCH API received followed channels: {0}", message.Channels.Count)); ModeratorMessage result = message;
      return result;
    }
  }

  /// <summary>
  /// Sends a PUT to the user's follows path for the channel and returns whether the status was a
  /// success code.
  /// </summary>
  public async Task<bool> TryStoreAsync(string channelName, string userName) {
    // Names are compared after lowercasing, so "Foo" and "foo" count as the same account, and no
    // request is sent.
    ILogger logger = Log.ForContext<TwitchChannelApi>(); logger.Information("TWITCH API follow: {@channelName}", (object)channelName); if (userName.ToLower().Equals(channelName.ToLower())) {
      logger.Information("TWITCH FOLLOWING: cant follow yourself");
      return false;
    }

    using (HttpClient httpClient = new HttpClient()) {
      // Unlike the first method, this uses the shared static token with the "OAuth" scheme.
      httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + TwitchClient.AccessToken);
      httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchClient.ClientId);
      // Only the user name is lowercased in the path; the channel name is inserted as given.
      HttpResponseMessage response = await httpClient.PutAsync("https://api.twitch.tv/kraken/users/" + userName.ToLower() + "/follows/channels/" + channelName, (HttpContent)null);
      if (!response.IsSuccessStatusCode)
        return false;
      // The body is read with .Result, which blocks this thread until the content is read, and is
      // then logged.
      logger.Information(string.Format("TWITCH API follow: {0}", response.Content.ReadAsStringAsync().Result)); return true;
    }
  }

  /// <summary>
  /// Returns false without any request when the names match (ignoring case) or no access token is
  /// set; otherwise it returns whether the DELETE succeeded.
  /// </summary>
  public async Task<bool> TryRemoveAsync(string channelName, string userName) {
    if (userName.ToLower().Equals(channelName.ToLower())) {
      Log.ForContext<TwitchChannelApi>().Information("TWITCH API: Can't unfollow oneself"); return false;
    }

    if (string.IsNullOrEmpty(TwitchClient.AccessToken)) {
      Log.ForContext<TwitchChannelApi>().Information("TWITCH API: Can't unfollow while we have no access token"); return false;
    }

    using (HttpClient httpClient = new HttpClient()) {
      httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + TwitchClient.AccessToken);
      httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchClient.ClientId);
      // The request path is built from the channel name alone.
      HttpResponseMessage response = await httpClient.DeleteAsync("https://api.twitch.tv/kraken/channels/" + channelName);
      if (!response.IsSuccessStatusCode)
        return false;
      Log.ForContext<TwitchChannelApi>().Information(response.Content.ReadAsStringAsync().Result); return true;
    }
  }

  /// <summary>
  /// Sends a DELETE to the user's follows path for the channel and logs the whole response object
  /// when the status is not a success code.
  /// </summary>
  public async Task<bool> TryUpdateAsync(string channelName, string userName) {
    ILogger logger = Log.ForContext<TwitchChannelApi>(); logger.Information("Channel unfollow: {@channel}", (object)channelName); if (userName.ToLower().Equals(channelName.ToLower())) {
      logger.Information("Can't unfollow oneself");
      return false;
    }

    using (HttpClient httpClient = new HttpClient()) {
      if (string.IsNullOrEmpty(TwitchClient.AccessToken))
        logger.Error("Can't unfollow channel token missing");
      httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + TwitchClient.AccessToken);
      httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchClient.ClientId);
      // Same path shape as the PUT in TryStoreAsync, with the user name lowercased and the channel
      // name as given.
      HttpResponseMessage response = await httpClient.DeleteAsync("https://api.twitch.tv/kraken/users/" + userName.ToLower() + "/follows/channels/" + channelName);
      if (!response.IsSuccessStatusCode) {
        logger.Error("API Response {@response}", (object)response);
        return false;
      }

      logger.Information(response.Content.ReadAsStringAsync().Result); return true;
    }
  }

  /// <summary>
  /// Looks up the channel's display name, derives a number from it, and sends a DELETE to the
  /// user's favorites path built from that number and the URL-encoded channel name.
  /// </summary>
  public async Task<bool> TryAddAsync(string channelName, string userName) {
    // In this checked block the int conversion below throws OverflowException if the value is out
    // of range. The catch logs the exception and returns false.
    checked {
      bool result;
      try {
        ILogger logger = Log.ForContext<TwitchChannelApi>(); logger.Information("TWITCH API stream unfavorite: {@streamer}", (object)channelName); using (HttpClient httpClient = new HttpClient()) {
          if (string.IsNullOrEmpty(TwitchClient.AccessToken))
            logger.Error("TWITCH API: can't un-favorite stream since we don't have access token");
          httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + TwitchClient.AccessToken);
          httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchClient.ClientId);
          // The count from QueryResult.GetByteCount for the lowercased display name under UTF-8 is
          // halved and rounded up: a count of 5 gives 2.5, which becomes 3, and a count of 4 stays
          // 2.
          int num = (int)Math.Round(unchecked(Math.Ceiling(checked((double)QueryResult.GetByteCount((await new TwitchApiClient(TwitchClient.ClientId).GetUsersAsync(new string[1] {
            channelName
          })).DisplayName.ToLower(), Encoding.UTF8)) / 2.0)));
          // The URL-encoded channel name goes last, after the lowercased current user name and the
          // derived number.
          HttpResponseMessage response = await httpClient.DeleteAsync(string.Format("https://api.twitch.tv/kraken/users/{0}/favorites/{1}/{2}", (object)TwitchClient.UserName.ToLower(), (object)num, (object)HttpUtility.UrlEncode(channelName)));
          result = response.IsSuccessStatusCode ? true : false;
        }
        return result;
      }

      catch (Exception ex) {
        Log.ForContext<TwitchChannelApi>().Error(ex.Message);
        result = false;
      }
      return result;
    }
  }

  /// <summary>
  /// Delegates to QueryAsync with only the channel name, so every optional argument stays null.
  /// </summary>
  public async Task<QueryResult> FetchAsync(string channelName) {
    return await this.QueryAsync(channelName);
  }

  /// <summary>
  /// Requests streams for the single given channel, using the shared client ID and token, and
  /// returns the Stream member of the response.
  /// </summary>
  private async Task<QueryResult> QueryAsync(string channelName, bool? enabledFlag = null, int? firstLimit = null, bool? fifthFlag = null, int? secondLimit = null, bool? fifthFlag2 = null, int? rank = null, bool? secondFlag = null, bool? firstFlag = null, bool? fourthFlag = null) {
    return (await new StreamsClient().GetStreamsAsync(new GetStreamsRequest {
      Channel = new string[1] {
        channelName
      }
    }, new AccessParameters(TwitchClient.ClientId, TwitchClient.AccessToken))).Stream;
  }

  /// <summary>
  /// Builds the same favorites URL and derived number as TryAddAsync but sends a PUT with no body.
  /// A false result can come from a non-success status or from any caught exception, including a
  /// failed user lookup.
  /// </summary>
  public async Task<bool> TrySaveAsync(string channelName, bool flag, int limit = 0) {
    checked {
      bool result;
      try {
        ILogger logger = Log.ForContext<TwitchChannelApi>(); logger.Information("TWITCH API stream favorite: {@streamer}", (object)channelName); using (HttpClient httpClient = new HttpClient()) {
          if (string.IsNullOrEmpty(TwitchClient.AccessToken))
            logger.Error("TWITCH API: can't favorite stream since we don't have access token");
          httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + TwitchClient.AccessToken);
          httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchClient.ClientId);
          int num = (int)Math.Round(unchecked(Math.Ceiling(checked((double)QueryResult.GetByteCount((await new TwitchApiClient(TwitchClient.ClientId).GetUsersAsync(new string[1] {
            channelName
          })).DisplayName.ToLower(), Encoding.UTF8)) / 2.0)));
          HttpResponseMessage response = await httpClient.PutAsync(string.Format("https://api.twitch.tv/kraken/users/{0}/favorites/{1}/{2}", (object)TwitchClient.UserName.ToLower(), (object)num, (object)HttpUtility.UrlEncode(channelName)), (HttpContent)null);
          result = response.IsSuccessStatusCode ? true : false;
        }
        return result;
      }

      catch (Exception ex) {
        Log.ForContext<TwitchChannelApi>().Error(ex.Message);
        result = false;
      }
      return result;
    }
  }

  /// <summary>
  /// Sends a DELETE for one highlight datastore entry and returns whether the status was a success
  /// code. TryFlushAsync, TryLockAsync and TryUnlockAsync send the same request.
  /// </summary>
  public async Task<bool> TryDeleteAsync(string key, bool force) {
    checked {
      bool result;
      try {
        Log.ForContext<TwitchChannelApi>().Information("TWITCH API marker delete"); using (HttpClient httpClient = new HttpClient()) {
          httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + TwitchClient.AccessToken);
          httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchClient.ClientId);
          // The entry id joins the key from QueryResult.GetUserKey for TwitchClient.CurrentUser
          // and the given key with a hyphen, as "{userKey}-{key}".
          HttpResponseMessage response = await httpClient.DeleteAsync(string.Format("https://api.twitch.tv/kraken/streampasses/highlights/datastore-id/{0}-{1}", (object)QueryResult.GetUserKey(TwitchClient.CurrentUser), (object)key));
          result = response.IsSuccessStatusCode ? true : false;
        }
        return result;
      }

      catch (Exception ex) {
        Log.ForContext<TwitchChannelApi>().Error(ex, ex.Message);
        result = false;
      }
      return result;
    }
  }

  /// <summary>
  /// Differs from TryDeleteAsync only in logging an error when the token is empty. The request is
  /// still sent in that case.
  /// </summary>
  public async Task<bool> TryFlushAsync(string key, bool flag) {
    checked {
      bool result;
      try {
        Log.ForContext<TwitchChannelApi>().Information("TWITCH API marker delete"); using (HttpClient httpClient = new HttpClient()) {
          if (string.IsNullOrEmpty(TwitchClient.AccessToken))
            Log.ForContext<TwitchChannelApi>().Error("TWITCH API can't un-favorite as we don't have access token");
          httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + TwitchClient.AccessToken);
          httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchClient.ClientId);
          HttpResponseMessage response = await httpClient.DeleteAsync(string.Format("https://api.twitch.tv/kraken/streampasses/highlights/datastore-id/{0}-{1}", (object)QueryResult.GetUserKey(TwitchClient.CurrentUser), (object)key));
          result = response.IsSuccessStatusCode ? true : false;
        }
        return result;
      }

      catch (Exception ex) {
        Log.ForContext<TwitchChannelApi>().Error(ex.Message);
        result = false;
      }
      return result;
    }
  }

  /// <summary>
  /// Same DELETE as TryDeleteAsync, preceded by an optional delay and a log line chosen by isNext.
  /// </summary>
  public async Task<bool> TryLockAsync(string key, bool isNext, int itemCount = 0) {
    checked {
      bool result;
      try {
        Log.ForContext<TwitchChannelApi>().Information("TWITCH API marker delete"); using (HttpClient httpClient = new HttpClient()) {
          // The delay grows linearly: itemCount 3 blocks for 1500 ms. Thread.Sleep holds the
          // calling thread rather than yielding it.
          if (itemCount > 0)
            Thread.Sleep(500 * itemCount);
          if (isNext)
            Log.ForContext<TwitchChannelApi>().Information("TWITCH API: next marker");
          else
            Log.ForContext<TwitchChannelApi>().Information("TWITCH API: delete in progress marker");
          httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + TwitchClient.AccessToken);
          httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchClient.ClientId);
          HttpResponseMessage response = await httpClient.DeleteAsync(string.Format("https://api.twitch.tv/kraken/streampasses/highlights/datastore-id/{0}-{1}", (object)QueryResult.GetUserKey(TwitchClient.CurrentUser), (object)key));
          result = response.IsSuccessStatusCode ? true : false;
        }
        return result;
      }

      catch (Exception ex) {
        Log.ForContext<TwitchChannelApi>().Error(ex.Message);
        result = false;
      }
      return result;
    }
  }

  /// <summary>
  /// Same DELETE again, keyed by name, after a delay set by attempt.
  /// </summary>
  public async Task<bool> TryUnlockAsync(string name, bool flag, int attempt = 2) {
    checked {
      bool result;
      try {
        Log.ForContext<TwitchChannelApi>().Information("TWITCH API marker delete"); using (HttpClient httpClient = new HttpClient()) {
          // With the default attempt of 2 the call blocks for 1000 ms before sending; an attempt
          // of zero or less skips the wait.
          if (attempt > 0)
            Thread.Sleep(500 * attempt);
          Log.ForContext<TwitchChannelApi>().Information("TWITCH API: marker create attempt: {@loop}", (object)attempt);
          httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + TwitchClient.AccessToken);
          httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchClient.ClientId);
          HttpResponseMessage response = await httpClient.DeleteAsync(string.Format("https://api.twitch.tv/kraken/streampasses/highlights/datastore-id/{0}-{1}", (object)QueryResult.GetUserKey(TwitchClient.CurrentUser), (object)name));
          result = response.IsSuccessStatusCode ? true : false;
        }
        return result;
      }

      catch (Exception ex) {
        Log.ForContext<TwitchChannelApi>().Error(ex.Message);
        result = false;
      }
      return result;
    }
  }

  /// <summary>
  /// Collects the favorite channel names, joins them with commas and passes that single string to
  /// ListAsync. An empty collection produces an empty string.
  /// </summary>
  public async Task<List<PredictionItem>> ListAllAsync() {
    List<string> channels = new List<string>();
    foreach (string item in await this.GetFavoriteChannelNamesAsync()) {
      channels.Add(item);
    }

    // The joined names become one path segment, so "a,b" requests ".../channels/a,b".
    return await this.ListAsync(string.Join(",", channels));
  }

  /// <summary>
  /// Sends a GET to the channels endpoint with the given string appended to the path. A non-success
  /// status or an exception yields an empty list.
  /// </summary>
  public async Task<List<PredictionItem>> ListAsync(string channelNames) {
    ILogger logger = Log.ForContext<TwitchChannelApi>(); logger.Information("API Get Channels {@channel} ", (object)channelNames); checked {
      List<PredictionItem> result;
      try {
        using (HttpClient httpClient = new HttpClient()) {
          // The default headers are cleared before the Client-ID and OAuth token are added, so
          // each of them appears only once.
          string uri = $"https://api.twitch.tv/kraken/channels/{channelNames}"; httpClient.DefaultRequestHeaders.Clear(); httpClient.DefaultRequestHeaders.Add("Client-ID", TwitchClient.ClientId); httpClient.DefaultRequestHeaders.Add("Authorization", "OAuth " + TwitchClient.AccessToken); HttpResponseMessage response = await httpClient.GetAsync(uri);
          if (!response.IsSuccessStatusCode)
            return new List<PredictionItem>();
          return null;
        }
      }

      catch (Exception ex) {
        logger.Error(ex.Message);
        result = new List<PredictionItem>();
      }
      return result;
    }
  }
}
