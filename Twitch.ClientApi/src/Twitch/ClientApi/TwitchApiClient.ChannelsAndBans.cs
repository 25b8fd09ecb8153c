/*
 * Wraps Twitch API calls for stream status, user lookup and moderation actions. User lookups go
 * through ExecUsersGet with either an "id" or a "login" query, and FetchItemAsync and GetItemAsync
 * call each other so that a value that matches no login is retried as a user id. The moderation
 * methods resolve the broadcaster with GetBotInfo(channel) and send the sender as moderator.
 * Several methods catch exceptions, log them with Serilog and return false or null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Api;
using Twitch.Common.Enum;
using Twitch.Common.Models;

    public partial class TwitchApiClient
    {
        public async Task<bool> GetIsStreamOnline(string channelId, JObject outJO)
        {
            try
            {
                var json = await ExecStreamGet(channelId);
                // The "type" string is lower-cased before comparing, so "Live" and "LIVE" count as
                // online and any other value counts as offline; a null value makes ToLower throw,
                // which ends in the catch and returns false.
                var status = json["type"].Value<string>().ToLower() == "live" ? StreamStatus.Online : StreamStatus.Offline;
                if (status == StreamStatus.Online)
                {
                    // Stream data is merged into the caller's object only when live, so outJO
                    // gains fields only when true is returned.
                    outJO.DeepMerge(json);
                }

                return status == StreamStatus.Online;
            }
            catch (Exception e)
            {
                Log.Error(e, $"GetIsStreamOnline channelId '{channelId}'");
                return false;
            }
        }

        public async Task<CachedPage> GetItemAsync(string userId, string botName)
        {
            var data = new Dictionary<string, string>() {{"id", userId}};
            // This request sits outside the try, so a failed user lookup by id propagates to the
            // caller; only the following fetch is caught.
            var json = await ExecUsersGet(data);
            // An empty "data" array gives null without a name lookup.
            var userName = json["data"].Value<JArray>().Select(x => x["login"].Value<string>()).FirstOrDefault();
            if (userName == null)
                return null;
            try
            {
                // The login found for the id goes back through FetchItemAsync, which should now
                // match it as a login.
                var res = await FetchItemAsync(channel: userName, botName: botName);
                return res;
            }
            catch (Exception e)
            {
                Log.Error(e, $"GetInfoFromChannelName channel '{userName}'");
            }

            return null;
        }

        public async Task<CachedPage> FetchItemAsync(string channel, string botName)
        {
            var data = new Dictionary<string, string>() {{"login", channel}};
            var json = await ExecUsersGet(data);
            _outputUserInfo?.Invoke(json.ToString());
            // Only the first entry of "data" is used; an empty array gives null.
            var chan = json["data"].ToList().Select(
                x => new CachedPage()
                {
                    Channel_Id = x["id"].Value<string>(),
                    DisplayName = x["display_name"].Value<string>(),
                }).FirstOrDefault();
            if (chan == null)
            {
                // When no user matches the login, the value is retried as a user id.
                chan = await GetItemAsync(channel, botName);
            }

            return chan;
        }

        public async Task<bool> UpdateItemAsync(string senderId, string channel, string target, string reason)
        {
            var info = GetBotInfo(channel);
            var data = new Dictionary<string, string>()
            {
                {"broadcaster_id", info.UserId},
                {"moderator_id", senderId},
                {"user_id", target},
            };
            // Any failure in the delete propagates, so true means the request completed without an
            // exception.
            await ExecModerationUnbanDelete(data);
            return true;
        }

        public async Task<bool> ReplaceItemAsync(string method, string target, string endpoint, string channel)
        {
            try
            {
                var user = await GetChannelByName(target);

                // Every user listed under "users" for the name gets its own request of the given
                // method to API_URL + endpoint/channel/userId. The responses are not checked, and
                // true is returned even when the list is empty.
                var chanResults = user["users"].ToList();
                foreach (var i in chanResults)
                {
                    var targetId = (string) i["_id"];
                    var result = await GetResponse(method, $"{Constants.API_URL}{endpoint}/{channel}/{targetId}", null);
                }

                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, $"DoGmod method '{method}' target '{target}' endpoint '{endpoint}' channel '{channel}'");
            }

            return false;
        }

        public async Task<bool> PatchItemAsync(string senderId, string channel, string target, string reason, int id)
        {
            try
            {
                var info = GetBotInfo(channel);
                // Without bot info for the channel no request is sent and false is returned.
                if (info != null)
                {
                    // The whole ban body is serialized into one "json" entry, and the id argument
                    // becomes the ban's duration.
                    var data = new Dictionary<string, string>()
                    {
                        {
                            "json", JsonConvert.SerializeObject(
                                new
                                {
                                    broadcaster_id = info.UserId,
                                    moderator_id = senderId,
                                    data = new
                                    {
                                        user_id = target,
                                        reason,
                                        duration = id,
                                    },
                                }
                            )
                        }
                    };
                    await ExecModerationBanPost(data);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, $"DoBan");
            }

            return false;
        }
    }
