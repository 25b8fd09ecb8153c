/*
 * Builds request URLs from fixed string pieces and caller input, fetches typed results through the
 * class's shared request helpers, and returns them. The timeout path also reshapes the returned
 * list into a dictionary keyed by id. The private static helpers wrap concatenation,
 * string.Format, blank checks and date parsing.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Twitch.Common.Extensions;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
  public async Task<Dictionary<string, FieldValue>> GetUserTimeoutsAsync(
    string query)
  {
    string url = JoinThreeStrings(Module.p<string>(-1722836643), query, Module.o<string>(-1707857640));
    List<UserTimeout> timeouts = await _HCH71UnrzTJfQLXTaepzlwTZVV<UserTimeout>(url, -1).ConfigureAwait(false);
    Dictionary<string, FieldValue> result = new Dictionary<string, FieldValue>();
    foreach (UserTimeout timeout in timeouts)
    {
      FieldValue fieldValue = new FieldValue();
      fieldValue.Id = timeout.Id;
      // The flag is true when ExpiresAt is null or empty. The date is parsed only when the flag is
      // false, so an empty string never reaches Convert.ToDateTime, which would throw
      // FormatException.
      fieldValue._w8pOXuERxwXyAwe1CuGC6MtUrhE = IsBlank(timeout.ExpiresAt);
      if (!fieldValue._w8pOXuERxwXyAwe1CuGC6MtUrhE)
        fieldValue._23WKcLoNmHHycv4OXNtIN60wlcc = ParseDateTime(timeout.ExpiresAt);
      // When ids repeat, the first entry is kept and later ones are skipped, so Add never throws
      // on a duplicate key.
      if (!result.ContainsKey(fieldValue.Id))
        result.Add(fieldValue.Id, fieldValue);
    }
    return result;
  }

  public async Task<LeaderboardResponse> GetLeaderboardAsync(
    int id,
    string format)
  {
    // The current UTC time becomes the third format argument, so the URL changes with the call
    // time.
    string s = FormatOneArg(Module.o<string>(-1659389020), (object) DateTime.UtcNow);
    string url = FormatThreeArgs(Module.q<string>(-1536906008), (object) id, (object) format, (object) s);
    LeaderboardResponse response = await _j4t9taDJqwCxS5UGdWNEbuMGCFt<LeaderboardResponse>(url).ConfigureAwait(false);
    return response;
  }

  public async Task<List<ModeratorNote>> GetModeratorNotesAsync(
    string query)
  {
    // The same query string is inserted twice into the URL.
    string url = JoinFourStrings(Module.q<string>(1615588774), query, Module.q<string>(-992690865), query);
    return await _HCH71UnrzTJfQLXTaepzlwTZVV<ModeratorNote>(url, -1).ConfigureAwait(false);
  }

  public async Task<List<SearchHit>> SearchAsync(
    string scope,
    string term,
    string path)
  {
    return await _e3IAhS9RYK395icPwPiI5s2VF2J(scope, term, path, Module.q<string>(527629650)).ConfigureAwait(false);
  }

  private static string JoinThreeStrings(string first, string second, string third)
  {
    return first + second + third;
  }

  private static bool IsBlank(string value)
  {
    return string.IsNullOrEmpty(value);
  }

  private static DateTime ParseDateTime(string value)
  {
    // Parsing follows the current culture. Unparsable text throws FormatException, which escapes
    // GetUserTimeoutsAsync.
    return Convert.ToDateTime(value);
  }

  private static string FormatOneArg(string format, object arg0)
  {
    return string.Format(format, arg0);
  }

  private static string FormatThreeArgs(string format, object arg0, object arg1, object arg2)
  {
    return string.Format(format, arg0, arg1, arg2);
  }

  private static string JoinFourStrings(string first, string second, string third, string fourth)
  {
    return first + second + third + fourth;
  }
}
