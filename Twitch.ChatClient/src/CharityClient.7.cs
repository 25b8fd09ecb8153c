/*
 * Fills the client's badge and cheermote lookups from the API, and supplies static one-line
 * helpers that forward to framework, logging and model calls. LoadBadgesAsync rebuilds Badges from
 * the global badge list and then folds in the connected user's channel versions, so ConnectedUser
 * must be set before it runs. AddTwitchBitCheermotesAsync rebuilds CheermotesByPrefix, keyed by
 * prefix. LoadChannelAsync hands a BadgeUpdateContext to RunTask, which starts it on the thread
 * pool. The helpers keep no state, and each one returns or performs only the call it wraps.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Twitch.Common.Enums;
using Twitch.Common.Extensions;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class CharityClient : IrcClientBase
{
    /// <summary>
    /// Load the available Twitch badges
    /// </summary>
    /// <returns>Task</returns>
    private async Task LoadBadgesAsync()
    {
        // Get the list of badges from the Twitch API
        var apiBadges = await ConnectionOptions.GetBadgesAsync();

        // Empty out the existing dictionary
        Badges.Clear();

        // Because Badges was cleared first, a reload replaces the global sets instead of stacking
        // new ones on old ones, and each set is stored under its Id.
        foreach (TwitchApiBadge apiBadge in apiBadges)
        {
            Badges.Add(apiBadge.Id, apiBadge);
        }

        // Merge in the badge versions of the connected user's channel
        var channelBadges = await ConnectionOptions.GetChannelBadgesAsync(ConnectedUser.Id);

        // Channel sets only update sets that were already loaded globally. A channel set whose Id
        // is not among the global ones is skipped, so the count logged below is the number of
        // global sets.
        foreach (TwitchApiBadge channelBadge in channelBadges)
        {
            if (!Badges.TryGetValue(channelBadge.Id, out var existingBadge))
            {
                continue;
            }

            foreach (var version in channelBadge.Versions)
            {
                var matcher = new BadgeVersionMatcher();
                matcher.TargetVersion = version;
                // FindIndex returns -1 when no existing version satisfies the matcher. For
                // example, with existing versions [a, b] and channel versions [b2, c], if the
                // matcher accepts b for b2, the list becomes [a, b2, c]: the accepted entry is
                // overwritten in place and the unmatched one is appended.
                int index = existingBadge.Versions.FindIndex(matcher.Matches);

                if (index != -1)
                {
                    existingBadge.Versions[index] = matcher.TargetVersion;
                }
                else
                {
                    existingBadge.Versions.Add(matcher.TargetVersion);
                }
            }
        }

        Log.Debug(string.Format(
            "{0}: Received {1} badge sets from the API",
            UserName,
            Badges.Count));
    }

    private Task LoadChannelAsync(IEmoteService emoteService)
    {
        // Owner and EmoteService are set before RunTask so the context is complete when
        // RunUpdateAsync starts on another thread. The task is returned without being awaited
        // here, so callers see completion or failure only through it.
        var context = new BadgeUpdateContext();
        context.Owner = this;
        context.EmoteService = emoteService;
        return RunTask(context.RunUpdateAsync);
    }

    /// <summary>
    /// Map from internal badge type 'aliases' to badge names on Twitch
    /// </summary>
    /// <param name="internalBadgeType"></param>
    /// <returns></returns>
    internal static string TryGetDictionaryValue(
        Dictionary<string, string> _infoBadgeDictionary,
        string internalBadgeType)
    {
        // On a missing key, TryGetValue leaves resultString at null, so callers get null instead
        // of an exception. A null key still throws ArgumentNullException.
        _infoBadgeDictionary.TryGetValue(internalBadgeType, out var resultString);

        return resultString;
    }
    /// <summary>
    /// Map from internal badge type 'aliases' to badge names on Twitch
    /// </summary>
    /// <param name="internalBadgeType"></param>
    /// <returns></returns>
    internal static string TryGetCachedValue(
        Dictionary<string, string> _badgeDictionary,
        string internalBadgeType)
    {
        // Returns null for an absent key, the same way as the lookup above.
        _badgeDictionary.TryGetValue(internalBadgeType, out var resultString);

        return resultString;
    }

    internal static string TryGetLookupValue(
        Dictionary<string, string> _badgeDictionary,
        string internalBadgeType)
    {
        // Returns null for an absent key, the same way as the lookups above.
        _badgeDictionary.TryGetValue(internalBadgeType, out var resultString);

        return resultString;
    }

    private async Task AddTwitchBitCheermotesAsync()
    {
        var cheermotes = await ConnectionOptions.GetCheermotesAsync();

        // Empty out the existing dictionary
        CheermotesByPrefix.Clear();

        foreach (var cheermote in cheermotes)
        {
            // Each cheermote family is stored under its prefix. The Clear above lets a repeat call
            // rebuild the map instead of adding to it.
            CheermotesByPrefix.Add(cheermote.Prefix, cheermote);
        }

        Log.Debug(string.Format(
            "{0}: Received {1} cheer emote families",
            UserName,
            CheermotesByPrefix.Count));
    }

    internal static string GetUserName(TwitchUser user)
    {
        return user.Name;
    }

    internal static Delegate CombineDelegates(Delegate first, Delegate second)
    {
        // Delegate.Combine returns the other argument when either one is null, so adding to an
        // empty handler list needs no special case.
        return Delegate.Combine(first, second);
    }

    internal static Delegate RemoveDelegate(Delegate source, Delegate value)
    {
        // Removes the last occurrence of value's invocation list from source. The result is null
        // when nothing remains, and source comes back unchanged when value is not found.
        return Delegate.Remove(source, value);
    }

    internal static CancellationTokenSource CreateCancellationSource()
    {
        return new CancellationTokenSource();
    }

    internal static void JoinChannel(ClientOptions options, string channel)
    {
        options.JoinChannel(channel);
    }

    internal static bool StartsWithText(string text, string prefix)
    {
        // The single-string StartsWith overload compares using the current culture, not ordinally.
        return text.StartsWith(prefix);
    }

    internal static string SubstringFrom(string text, int startIndex)
    {
        // A startIndex equal to the length gives an empty string, while a larger one throws
        // ArgumentOutOfRangeException.
        return text.Substring(startIndex);
    }

    internal static string ConcatStrings(string[] values)
    {
        return string.Concat(values);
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

    internal static TwitchEmote CreateEmote(string id, string name, int startIndex, int endIndex)
    {
        return new TwitchEmote(id, name, startIndex, endIndex);
    }

    internal static ThirdPartyEmote CreateThirdPartyEmote(string first, string second, string third, int startIndex, int endIndex)
    {
        return new ThirdPartyEmote(first, second, third, startIndex, endIndex);
    }

    internal static bool IsSameText(string left, string right)
    {
        // On strings, == compares contents ordinally, not references, and two nulls count as
        // equal.
        return left == right;
    }

    internal static DateTime GetNow()
    {
        return SystemClock.GetUtcNow();
    }

    internal static string FormatText(string format, object argument)
    {
        return string.Format(format, argument);
    }

    internal static void LogVerbose(ILogger logger, string message)
    {
        logger.Verbose(message);
    }

    internal static int ParseInt(string text)
    {
        // Convert.ToInt32 returns 0 for null, and throws FormatException for non-numeric text or
        // OverflowException for values outside the int range.
        return Convert.ToInt32(text);
    }

    internal static bool EqualsWithComparison(string left, string right, StringComparison comparison)
    {
        return string.Equals(left, right, comparison);
    }

    internal static bool EqualsText(string left, string right)
    {
        // This overload is ordinal and case-sensitive, so "Mod" and "mod" differ.
        return string.Equals(left, right);
    }

    internal static TwitchUser CreateUser()
    {
        return new TwitchUser();
    }

    internal static void SetUserName(TwitchUser user, string name)
    {
        user.Name = name;
    }

    internal static void SetUserRole(TwitchUser user, ViewerRole role)
    {
        user.Role = role;
    }

    internal static void CancelSource2(CancellationTokenSource source)
    {
        source.Cancel();
    }

    internal static Task RunTask(Func<Task> function)
    {
        // Task.Run with a Func<Task> returns a proxy task that finishes when the inner task does,
        // so awaiting it waits for the whole asynchronous body, not just for it to start.
        return Task.Run(function);
    }

    internal static SubscriptionTier ToSubscriptionTier(string text)
    {
        return text.ToSubTier();
    }

    internal static double RaisePower(double value, double exponent)
    {
        return Math.Pow(value, exponent);
    }

    internal static string ReplaceText(string text, string oldValue, string newValue)
    {
        return text.Replace(oldValue, newValue);
    }

    internal static void WriteToConsole(string message)
    {
        Console.WriteLine(message);
    }

    internal static void LogError(string message)
    {
        Log.Error(message);
    }

    internal static string JoinThreeStrings(string first, string second, string third)
    {
        // The + operator treats null strings as empty, so null + "a" + null gives "a".
        return first + second + third;
    }

    internal static void LogDebug(ILogger logger, string message)
    {
        logger.Debug(message);
    }

    internal static bool IsNotSameText(string left, string right)
    {
        return left != right;
    }

    private sealed partial class TargetClosure
    {
        public string Target;
    }
}
