/*
 * Wraps one REST team lookup and a set of Twitch GraphQL persisted queries. Each method builds an
 * anonymous request object, sends it through GqlRequest or HttpRequestRaw and shapes the JSON
 * reply. Single operations go as one object and come back as a JObject or through the Json<T>
 * helper, while the community methods send two operations in one array and parse the reply as a
 * JArray. Some methods catch every exception, log it, show a notification and fall back to false,
 * an empty list or null, while the rest let network and parse exceptions reach the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.Common.Constants;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<List<TeamInfo>> GetTeams(string streamerName)
    {
        // The streamer name is appended directly to the Team URL, with no encoding or separator
        // added here.
        var url = $"{Constants.Urls.Team}{streamerName}";
        var response = await HttpRequestRaw(url);

        var teamResponse = JObject.Parse(response);
        
        // If the reply has no teams key the indexer yields null and ToObject throws, and the
        // exception is not caught here.
        return teamResponse["teams"].ToObject<List<TeamInfo>>();
    }

    /// <summary>
    /// Asks for a page of at most 30 entries, after the cursor when one is given. The page
    /// argument is not sent.
    /// </summary>
    public async Task<UserTimeoutEntry> GetGameDirectory(string channelDisplayName, string gameName, string tags, int page = 0, string cursor = null)
    {
        // The tags argument is wrapped in a one-element array, so a null tags value is sent as
        // [null] rather than as an empty array.
        var block = new
        {
            operationName = "DirectoryPage_Game",
            extensions = new
            {
                persistedQuery = new
                {
                    version = 1,
                    sha256Hash = "c7c9d5aad09155c4161d2382092dc44610367f3536aac39019ec2582ae5065f9"
                }
            },
            variables = new
            {
                limit = 30,
                cursor,
                slug = gameName,
                options = new
                {
                    tags = new[] { tags },
                    includeRestricted = new[] { "SUB_ONLY_LIVE" },
                    systemFilters = (string)null,
                    sortTypeIsRecency = false,
                    requestID = "JIRA-VXP-2397"
                },
                sortTypeIsRecency = false,
                freeformTags = (string)null,
                tagID = "",
                includeIsDropCampaign = false
            }
        };
        var result = await GqlRequest(block, channelDisplayName);

        // The whole reply is mapped to UserTimeoutEntry by the Json<T> helper, and no GraphQL
        // errors field is checked first.
        return Json<UserTimeoutEntry>(result);
    }

    /// <summary>
    /// Any integrity reply counts as partnered; otherwise the currentUser node's partner role
    /// decides.
    /// </summary>
    public async Task<bool> IsPartnered(string channelDisplayName, string userDisplayName)
    {
        var jObject = new
        {
            operationName = "StreamTagSelectorItem_CurrentUserOrganizations",
            extensions = new
            {
                persistedQuery = new { version = 1, sha256Hash = "23166297bef0a83a81ac2b3f37a49a33d5ab81e012fbc2e9c50af11529a19d74" }
            },
            variables = new
            {
                channelDisplayName = channelDisplayName,
                userLogin = userDisplayName
            }
        };

        try
        {
            var response = await GqlRequest(jObject, channelDisplayName);

            if (HandleGqlIntegrity(response))
                return true;

            var teamResponse = JObject.Parse(response);

            // A missing data object makes this line throw, which the catch below turns into false;
            // an absent or null currentUser leaves no roles.isPartner token to find, which also
            // gives false.
            var data = teamResponse["data"]["currentUser"];

            // The cast to bool? turns a missing token into null, so only an explicit true gives
            // true; for example, isPartner false and no isPartner key both return false.
            return (bool?)data?.SelectToken("roles.isPartner") == true;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "[API] IsPartenered");
            Notifications.ShowUnknownErrorNotification(ex);
        }

        // This line is reached only after an exception, so the caller sees the same false for a
        // failed request as for a non-partner.
        return false;
    }

    public async Task<List<ModeratorNote>> GetStreamTagsForGame(string gameName)
    {
        var j = new
        {
            operationName = "BrowsePage_Game",
            extensions = new
            {
                persistedQuery = new { version = 1, sha256Hash = "7f5578651659e9fea505f25dfcc5ef5e3dbf7b49509fac97df134f6ff55aaf24" }
            },
            variables = new { name = gameName }
        };

        try
        {
            var response = await GqlRequest(j);

            // Json<T> maps the full reply to the list, and any exception from the request or the
            // mapping falls to the catch below.
            return Json<List<ModeratorNote>>(response);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "[API] GetStreamTagsForGame");
            Notifications.ShowUnknownErrorNotification(ex);
        }

        // This line is reached only after an exception, which gives an empty list in place of a
        // thrown error.
        return new List<ModeratorNote>();
    }

    public async Task<ModeratorNote> GetStreamTag(string gameName, string tagId)
    {
        var disName = "DropsInventoryGrid_Tag_StreamTag";
        var hash = "a9f48e552ba65756be61041c8cbb22e3c31485cdfe1e6d51e117bdbbd4fdb69b";

        // A limit of 1 with the tag ID placed in both options.tags and tagID asks for a single
        // entry for that one tag.
        var j = new
        {
            operationName = disName,
            extensions = new
            {
                persistedQuery = new { version = 1, sha256Hash = hash }
            },
            variables = new
            {
                limit = 1,
                slug = gameName,
                options = new
                {
                    tags = new[] { tagId },
                    includeRestricted = new[] { "SUB_ONLY_LIVE" },
                    systemFilters = (string)null,
                    sortTypeIsRecency = false,
                    requestID = "JIRA-VXP-2397"
                },
                sortTypeIsRecency = false,
                freeformTags = (string)null,
                tagID = tagId,
                includeIsDropCampaign = false
            }
        };

        try
        {
            var response = await GqlRequest(j);

            return Json<ModeratorNote>(response);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "[API] GetStreamTag");
            Notifications.ShowUnknownErrorNotification(ex);
        }

        // A failure gives null here, unlike GetStreamTagsForGame, which falls back to an empty
        // list.
        return null;
    }

    public async Task<bool> HasTrailerStream(string username, string channelname)
    {
        return true;
    }

    public async Task<bool> IsCommunitySubmitter(string userDisplayName, string channelDisplayName)
    {
        var jObject = new
        {
            operationName = "CommunitySubmission_Check_Status",
            variables = new
            {
                channelLogin = channelDisplayName,
                currentUserLogin = userDisplayName
            },
            extensions = new
            {
                persistedQuery = new
                {
                    version = 1,
                    sha256Hash = "c151a2ea230f25c9800f325d4ecd03b1806efa3cc733863a92228985311f82a0"
                }
            }

        };

        var result = await GqlRequest(jObject);

        var response = JObject.Parse(result);
        // If data, channel or self is missing, the chained indexing throws, and this method does
        // not catch it.
        return response["data"]["channel"]["self"]["isCommunitySubmitter"] != null;
    }

    public async Task<bool> LoadCommunityTab(string channelName, string targetUser)
    {
        // Two operations go in one array, so a single GqlRequest call carries both and the reply
        // is parsed as a JSON array. The viewer-count window covers the last 30 minutes of local
        // time, formatted with the sortable "s" pattern.
        var jObject = new object[]
        {
            new
            {
                operationName = "CommunityTab",
                extensions = new
                {
                    persistedQuery = new { version = 1, sha256Hash = "c691d7440d9154aa7b2c1beede359846487ad32937a969ac094cd866e55abcf1" }
                },
                variables = new { channelID = channelName, targetChannelID = targetUser }
            },
            new
            {
                operationName = "ActiveViewersDetailedCount",
                extensions = new
                {
                    persistedQuery = new { version = 1, sha256Hash = "b4a0ef0b36327099f591ec37568bb1fabb2a3d8dda7761c2a78c269cf8e943cd" }
                },
                variables = new
                {
                    channelLogin = channelName,
                    start = DateTime.Now.AddMinutes(-30).ToString("s"),
                    end = DateTime.Now.ToString("s")
                }
            }
        };

        var result = await GqlRequest(jObject);
        var json = JArray.Parse(result);

        // Always true once the reply parses; a malformed reply throws from JArray.Parse before
        // this point.
        return true;
    }

    public async Task<bool> UpsertCommunityTeam(string communityName, string channelId)
    {
        // The upsert and a GetCommunityTeamName query are sent together in one batch, in this
        // array order.
        var jObject = new object[]
        {
            new
            {
                operationName = "UpsertCommunityTeam",
                extensions = new
                {
                    persistedQuery = new { version = 1, sha256Hash = "85fbca249c4b473edd86de574f32bab413c4f30a121c0327342005b0fa350e69" }
                },
                variables = new { channelID = channelId, name = communityName }
            },
            new
            {
                operationName = "GetCommunityTeamName",
                extensions = new
                {
                    persistedQuery = new { version = 1, sha256Hash = "5fbd9af89f1223fd362f41fc030fefdbf1df4e519b14e3b07c2d728452d16fc8" }
                },
                variables = new { channelID = channelId }
            }
        };

        var result = await GqlRequest(jObject);
        // Only the request or the parse can fail this method, because a reply that parses as an
        // array returns true whatever it contains.
        var json = JArray.Parse(result);
       
        return true;
    }

    public async Task<bool> SetCommunityTeam(string communityName, string communityId, string channelId)
    {
        // This uses the same two-operation batch shape as UpsertCommunityTeam, and
        // communityDescription is sent explicitly as null.
        var jObject = new object[]
        {
            new
            {
                operationName = "SetCommunityTeam",
                extensions = new
                {
                    persistedQuery = new { version = 1, sha256Hash = "ce90b41c8e1ea955e3e2aa30c3b2521b32d92c8f6c4e33ff079cea7b2d85056b" }
                },
                variables = new
                {
                    channelID = channelId,
                    communityID = communityId,
                    communityName = communityName,
                    communityDescription = (string)null
                }
            },
            new
            {
                operationName = "GetCommunityTeamName",
                extensions = new
                {
                    persistedQuery = new { version = 1, sha256Hash = "5fbd9af89f1223fd362f41fc030fefdbf1df4e519b14e3b07c2d728452d16fc8" }
                },
                variables = new { channelID = channelId }
            }
        };

        var result = await GqlRequest(jObject);
        var json = JArray.Parse(result);

        return true;
    }

    public async Task<ChannelSearchResult> GetStreamMetadata(string channelName)
    {
        var j = new
        {
            operationName = "StreamMetadata",
            extensions = new
            {
                persistedQuery = new { version = 1, sha256Hash = "1c719a40e481453e5c48d9bb585d971b8b372f8ebb105b17076722264dfa5b3e" }
            },
            variables = new { channelLogin = channelName }
        };

        var result = await GqlRequest(j);

        // The whole parsed reply goes to the ChannelSearchResult constructor without any check
        // here, and a reply that is not a JSON object makes JObject.Parse throw to the caller.
        return new ChannelSearchResult(JObject.Parse(result));
    }
}
