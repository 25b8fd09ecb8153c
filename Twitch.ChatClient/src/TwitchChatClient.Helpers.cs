/*
 * Fills the client's cheermote and badge lookup maps from the session state and logs their sizes,
 * and supplies small static wrappers over string, delegate, task, logging and user-field
 * operations. Badge loading runs in two steps: global badges first fill BadgeMap, then channel
 * badges are merged version by version into the matching global entries. Each loader clears its
 * map only after the awaited fetch that fills it has returned.
 */
using Newtonsoft.Json;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Extensions;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchChatClient : TwitchChatClientBase
{
    /// <summary>
    /// Rebuilds CheermoteMap from the credential source; the map is cleared only after the
    /// fetch completes, so a failed fetch leaves the previous entries in place.
    /// </summary>
    private async Task LoadCheermotesAsync()
    {
        var cheermotes = await SessionState.GetCheermotesAsync();
        CheermoteMap.Clear();
        foreach (Cheermote cheermote in cheermotes)
        {
            CheermoteMap.Add(cheermote.Prefix, cheermote);
        }

        // The format string is resolved by key from Module; Username and the final entry count
        // fill its two placeholders.
        Log.Debug(string.Format(Module.ResolveKeyed<string>(-131194615), Username, CheermoteMap.Count));
    }

    private async Task LoadBadgesAsync()
    {
        List<TwitchApiBadge> badges;
        badges = await SessionState.GetGlobalBadgesAsync();
        // Cleared after the global fetch, so if the channel fetch below fails, BadgeMap keeps only
        // the freshly loaded global badges.
        BadgeMap.Clear();
        foreach (TwitchApiBadge item in badges)
        {
            BadgeMap.Add(item.Id, item);
        }

        badges = await SessionState.GetChannelBadgesAsync(channelId);
        foreach (TwitchApiBadge badge in badges)
        {
            // Channel badges whose Id has no global counterpart are skipped, so a channel-only
            // badge set never appears in BadgeMap.
            if (!BadgeMap.TryGetValue(badge.Id, out TwitchApiBadge badgeVersions))
            {
                continue;
            }

            foreach (TwitchApiBadgeVersion version in badge.Versions)
            {
                // Versions match by Id: a channel version with Id "1" replaces a global version
                // "1" at the same index, while a version with a new Id is appended at the end.
                int num = badgeVersions.Versions.FindIndex((TwitchApiBadgeVersion v) => v.Id == version.Id);
                if (num != -1)
                {
                    // This mutates the list inside the stored global badge object, so the channel
                    // overlay becomes part of BadgeMap itself.
                    badgeVersions.Versions[num] = version;
                }
                else
                {
                    badgeVersions.Versions.Add(version);
                }
            }
        }

        Log.Debug(string.Format(Module.ResolveOffset<string>(-1105128734), Username, BadgeMap.Count));
    }

    internal static string GetUserName(TwitchUser user)
    {
        return user.Name;
    }

    internal static Delegate CombineDelegates2(Delegate source, Delegate value)
    {
        // Delegate.Combine returns value unchanged when source is null, and source unchanged when
        // value is null.
        return Delegate.Combine(source, value);
    }

    internal static Delegate RemoveDelegate2(Delegate source, Delegate value)
    {
        // Delegate.Remove drops the last matching run of value's invocation list from source and
        // returns null when nothing is left, so callers must allow a null result.
        return Delegate.Remove(source, value);
    }

    internal static CancellationTokenSource CreateCancellationSource()
    {
        return new CancellationTokenSource();
    }

    internal static bool StartsWithText(string text, string value)
    {
        // This is the culture-sensitive overload of StartsWith, unlike the ordinal equality
        // helpers further down.
        return text.StartsWith(value);
    }

    internal static string SubstringFrom(string text, int startIndex)
    {
        // A startIndex equal to the length yields an empty string; a larger one throws
        // ArgumentOutOfRangeException.
        return text.Substring(startIndex);
    }

    internal static string ConcatStrings(string[] value)
    {
        return string.Concat(value);
    }

    internal static string GetUserId(TwitchUser user)
    {
        return user.Id;
    }

    internal static string GetDisplayName(TwitchUser user)
    {
        return user.Display;
    }

    internal static ReadOnlySpan<char> AsCharSpan(string text)
    {
        return text.AsSpan();
    }

    internal static int GetLength(string text)
    {
        return text.Length;
    }

    internal static TwitchEmote CreateEmote(string id, string code, int x, int y)
    {
        return new TwitchEmote(id, code, x, y);
    }

    internal static ThirdPartyEmote CreateThirdPartyEmote(string provider, string id, string name, int width, int height)
    {
        return new ThirdPartyEmote(provider, id, name, width, height);
    }

    internal static int GetTextLength(string text)
    {
        return text.Length;
    }

    internal static char GetCharAt(string text, int index)
    {
        // An index outside 0 to Length - 1 throws IndexOutOfRangeException.
        return text[index];
    }

    internal static bool IsEqualText(string text, string value)
    {
        return text == value;
    }

    internal static DateTime GetCurrentTime()
    {
        return Clock.GetUtcNow();
    }

    internal static string FormatText(string format, object arg0)
    {
        return string.Format(format, arg0);
    }

    internal static void LogVerbose(ILogger logger, string messageTemplate)
    {
        logger.Verbose(messageTemplate);
    }

    internal static int ParseInt(string value)
    {
        // Convert.ToInt32 returns 0 for null, throws FormatException for non-numeric text and
        // OverflowException outside the Int32 range, for example "2147483648".
        return Convert.ToInt32(value);
    }

    internal static bool EqualsWithComparison(string a, string b, StringComparison comparisonType)
    {
        return string.Equals(a, b, comparisonType);
    }

    internal static bool EqualsText(string a, string b)
    {
        // Ordinal, case-sensitive comparison; two nulls compare equal.
        return string.Equals(a, b);
    }

    internal static TwitchUser CreateUser()
    {
        return new TwitchUser();
    }

    internal static void SetUserName(TwitchUser user, string value)
    {
        user.Name = value;
    }

    internal static void SetUserRole(TwitchUser user, ViewerRole value)
    {
        user.Role = value;
    }

    internal static void CancelSource2(CancellationTokenSource source)
    {
        // Cancel runs registered callbacks synchronously on the calling thread and throws
        // ObjectDisposedException if the source was disposed.
        source.Cancel();
    }

    internal static Task RunTask(Func<Task> action)
    {
        // The Func<Task> overload unwraps the inner task, so the returned task completes only when
        // the async work itself finishes.
        return Task.Run(action);
    }

    internal static SubscriptionTier ToSubscriptionTier(string text)
    {
        return text.ToSubTier();
    }

    internal static double Power(double x, double y)
    {
        // Example: Power(2, 3) returns 8.0; Math.Pow yields NaN for a negative base with a
        // fractional exponent.
        return Math.Pow(x, y);
    }

    internal static string ReplaceText(string text, string oldValue, string newValue)
    {
        // An empty oldValue throws ArgumentException, and a null newValue deletes every
        // occurrence.
        return text.Replace(oldValue, newValue);
    }

    internal static void PrintLine(string value)
    {
        Console.WriteLine(value);
    }

    internal static void LogError(string messageTemplate)
    {
        Log.Error(messageTemplate);
    }

    internal static string JoinThreeStrings(string str0, string str1, string str2)
    {
        return str0 + str1 + str2;
    }

    internal static void LogDebug(ILogger logger, string messageTemplate)
    {
        logger.Debug(messageTemplate);
    }

    internal static bool IsNotEqualText(string a, string b)
    {
        return a != b;
    }

    private sealed partial class ChannelNameHolder
    {
        public string ChannelName;
    }
}
