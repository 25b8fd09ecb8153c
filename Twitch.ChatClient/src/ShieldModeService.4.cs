/*
 * Builds the badge lookup from a global badge set, then merges in channel-specific badge versions.
 * It also starts user logging on a background task, and provides many one-line static helpers for
 * strings, delegates, cancellation, emotes, users and logging. The badges field is the shared
 * state: each load clears and refills it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Enums;
using Twitch.Common.Extensions;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class ShieldModeService
{
    private async Task LoadBadgesAsync()
    {
        var globalBadges = await Credentials._vpghJWx2nraSqB5LTxkBfXLoe4q();
        // Clearing comes after the first await, so the previous badge set stays readable until the
        // global fetch finishes.
        badges.Clear();
        foreach (var badge in globalBadges)
        {
            badges.Add(badge.Id, badge);
        }
        foreach (var channelBadge in await Credentials._YpjAvSm6shxtKGNipWbKsl0Gypc(_ykp7WThZrjnhAxNCNYTAnr2foQh.Id))
        {
            // A channel badge whose Id is not among the global badges is skipped, not added, so
            // the channel source can only add to or replace versions of known badges.
            if (!badges.TryGetValue(channelBadge.Id, out var existingBadge))
            {
                continue;
            }
            foreach (var version in channelBadge.Versions)
            {
                // Versions are matched by Id: a match is replaced by the channel's version and
                // anything else is appended. For example, existing versions 1 and 2 merged with
                // channel versions 2 and 3 give 1, the channel's 2, then 3.
                int index = existingBadge.Versions.FindIndex(existingVersion => existingVersion.Id == version.Id);
                if (index != -1)
                {
                    existingBadge.Versions[index] = version;
                }
                else
                {
                    existingBadge.Versions.Add(version);
                }
            }
        }
        Log.Debug(string.Format(Module.q<string>(1282133766), _PsvLz9c0EnlNia6Ruch0t4ipPwh, (object)badges.Count));
    }

    /// <summary>
    /// The context carries this service and the parser into LogUsersAsync, which runs through
    /// Task.Run. The returned task is not awaited here, so callers decide whether to wait on it.
    /// </summary>
    private Task StartLoadAsync(IMessageParser parser)
    {
        var context = new UserLogContext();
        context.Owner = this;
        context.UserIndex = parser;
        return RunAsTask(context.LogUsersAsync);
    }

    /// <summary>
    /// TryGetValue leaves the out value at its default on a missing key, so a missing key yields
    /// null rather than throwing. The next two helpers behave identically.
    /// </summary>
    internal static string LookupPropertyValue(Dictionary<string, string> values, string key)
    {
        values.TryGetValue(key, out var value);
        return value;
    }

    internal static string LookupEntryValue(Dictionary<string, string> values, string key)
    {
        values.TryGetValue(key, out var value);
        return value;
    }

    internal static string LookupDictionaryValue(Dictionary<string, string> values, string key)
    {
        values.TryGetValue(key, out var value);
        return value;
    }

    internal static string GetUserName(TwitchUser user) => user.Name;

    /// <summary>
    /// Delegate.Combine returns the other argument when one is null, so this also works on an empty
    /// invocation list.
    /// </summary>
    internal static Delegate CombineDelegates(Delegate first, Delegate second) => Delegate.Combine(first, second);

    /// <summary>
    /// Delegate.Remove returns null once the last handler is removed.
    /// </summary>
    internal static Delegate RemoveDelegate(Delegate source, Delegate value) => Delegate.Remove(source, value);

    internal static CancellationTokenSource CreateCancellationTokenSource() => new CancellationTokenSource();

    internal static void RefreshApiCache(TwitchApiClient client, string value) => client._2i5Ri4GoGPzB7b57powxVuffINv(value);

    internal static bool StringStartsWith(string text, string value) => text.StartsWith(value);

    internal static string SubstringFrom(string text, int startIndex) => text.Substring(startIndex);

    internal static string ConcatStrings(string[] values) => string.Concat(values);

    internal static string GetUserId(TwitchUser user) => user.Id;

    internal static string GetUserDisplayName(TwitchUser user) => user.Display;

    internal static ReadOnlySpan<char> AsReadOnlySpan(string text) => text.AsSpan();

    internal static int GetStringLength(string text) => text.Length;

    internal static TwitchEmote CreateTwitchEmote(string id, string code, int start, int end) => new TwitchEmote(id, code, start, end);

    internal static ThirdPartyEmote CreateThirdPartyEmote(string url, string code, string provider, int start, int end) => new ThirdPartyEmote(url, code, provider, start, end);

    /// <summary>
    /// String == compares contents ordinally and case-sensitively, and is null-safe.
    /// </summary>
    internal static bool StringsAreEqual(string first, string second) => first == second;

    internal static DateTime GetCurrentTime() => Clock._5nLqvgUt7r5Zqt3b3RnctiFHzSL();

    internal static string FormatMessage(string format, object argument) => string.Format(format, argument);

    internal static void LogVerboseMessage(ILogger logger, string message) => logger.Verbose(message);

    /// <summary>
    /// Convert.ToInt32 returns 0 for null and throws FormatException for non-numeric text.
    /// </summary>
    internal static int ParseInt(string value) => Convert.ToInt32(value);

    internal static bool StringsEqualWithComparison(string first, string second, StringComparison comparison) => string.Equals(first, second, comparison);

    /// <summary>
    /// The two-argument string.Equals is ordinal and case-sensitive, and true when both arguments
    /// are null.
    /// </summary>
    internal static bool StringsEqualOrdinal(string first, string second) => string.Equals(first, second);

    internal static TwitchUser CreateTwitchUser() => new TwitchUser();

    internal static void SetUserName(TwitchUser user, string name) => user.Name = name;

    internal static void SetUserRole(TwitchUser user, ViewerRole role) => user.Role = role;

    internal static void CancelTokenSource(CancellationTokenSource source) => source.Cancel();

    /// <summary>
    /// Task.Run with a Func&lt;Task&gt; unwraps the inner task, so the result completes only when
    /// the async work finishes.
    /// </summary>
    internal static Task RunAsTask(Func<Task> action) => Task.Run(action);

    internal static SubscriptionTier ParseSubTier(string value) => value.ToSubTier();

    internal static double PowerOf(double value, double exponent) => Math.Pow(value, exponent);

    internal static string ReplaceText(string text, string oldValue, string newValue) => text.Replace(oldValue, newValue);

    internal static void WriteConsoleLine(string text) => Console.WriteLine(text);

    internal static string ConcatThreeStrings(string first, string second, string third) => first + second + third;

    internal static void LogDebugMessage(ILogger logger, string message) => logger.Debug(message);

    internal static bool StringsNotEqual(string first, string second) => first != second;
}
