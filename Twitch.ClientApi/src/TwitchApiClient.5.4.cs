/*
 * Wraps two Twitch API calls. One sends a single value in a JSON body and returns a result only
 * when exactly one record comes back. The other sends a request for a pair of user ids unless the
 * two ids are equal. Nested helpers hold small selectors and checks over user, channel and login
 * records, and matchers that compare against a stored name or user.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models;
using Serilog;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    private static readonly JsonSerializer serializer = new JsonSerializer();

    public async Task<ModeratorComment> FetchUserAsync(string path, string value)
    {
        // The URL holds path twice. When the response list has zero or several entries, the method
        // logs a warning with path and value and returns null instead of choosing one.
        var url = Module.r<string>(-1173056062) + path + Module.q<string>(-832205900) + path;
        var data = new JObject
        {
            [Module.r<string>(1476729874)] = value
        };

        var res = await CheckStatus<_H03NQXsaTeTT9nnaxL8El38JLId<ModeratorComment>>(url, data).ConfigureAwait(false);

        if (res._qsmXvlqGlB69496TbMtLIgOdWDu.Count != 1)
        {
            Log.Warning(Module.q<string>(-1965366657) + path + Module.s<string>(494009716) + value);
            return null;
        }

        return res._qsmXvlqGlB69496TbMtLIgOdWDu.First();
    }

    public async Task<bool> BlockUserAsync(string sourceId, string targetId)
    {
        // Equal ids return false, and no request is sent.
        if (sourceId == targetId)
            return false;

        var url = Module.o<string>(-1417382635) + sourceId + Module.p<string>(-1416684226) + targetId;

        return await CheckStatus(url, null).ConfigureAwait(false);
    }

    [Serializable]
    private sealed class UserLookupCache
    {
        /// <summary>
        /// Instance is one shared object. The public static delegate fields are not assigned in
        /// this code, so they stay null until set elsewhere.
        /// </summary>
        public static readonly UserLookupCache Instance = new UserLookupCache();
        public static Func<UserRecord, string> RecordIdSelector;
        public static Func<ChannelRecord, string> UserIdSelector;
        public static Func<ChannelRecord, string> UserKeySelector;
        public static Func<ChannelRecord, bool> IsNamedUser;
        public static Func<ChannelRecord, TwitchUser> ToTwitchUser;
        public static Func<ApiLoginEntry, string> ExtractId;
        public static Func<string, bool> IsLongName;

        internal string GetRecordId(UserRecord p)
        {
            return p.Id;
        }

        internal string GetUserId(ChannelRecord p)
        {
            return p._0ZGMV0yzf81cHEmNQLiiMMaSqNh;
        }

        internal string GetUserKey(ChannelRecord p)
        {
            return p._0ZGMV0yzf81cHEmNQLiiMMaSqNh;
        }

        internal bool HasDistinctDisplay(ChannelRecord p)
        {
            // Both the name field and Display must be non-empty. A value of only spaces still
            // passes.
            return !string.IsNullOrEmpty(p._AEr6dkjsG9NwNDg5VOHcGBIxSq) && !string.IsNullOrEmpty(p.Display);
        }

        internal TwitchUser ConvertToTwitchUser(ChannelRecord p)
        {
            return new TwitchUser
            {
                Id = p._0ZGMV0yzf81cHEmNQLiiMMaSqNh,
                Display = p.Display,
                Name = p._AEr6dkjsG9NwNDg5VOHcGBIxSq,
                Subscribed = true,
                SubscriptionTier = p._rJt7vHzq19vhr2dLNPHoN7dMcbH
            };
        }

        internal string GetSubjectId(ApiLoginEntry p)
        {
            return p.Id;
        }

        internal bool ExceedsLength(string s)
        {
            // A 25-character string gives false and a 26-character string gives true. Null input
            // throws.
            return s.Length > 25;
        }
    }

    private sealed class TargetNameMatcher
    {
        public string TargetName;

        internal bool MatchesTargetName(string p)
        {
            // Ordinal and case-insensitive, so "Bob" matches "bob", and two nulls match.
            return string.Equals(p, this.TargetName, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class TargetUserMatcher
    {
        public TwitchUser TargetUser;

        internal bool IsTargetUser(TwitchUser p)
        {
            return p == this.TargetUser;
        }

        internal bool MatchesTargetUser(TwitchUser p)
        {
            return p == this.TargetUser;
        }
    }
}
