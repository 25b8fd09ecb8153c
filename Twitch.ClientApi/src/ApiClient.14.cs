/*
 * Builds channel video queries and fetches lists or single results from fixed web addresses,
 * awaiting each request with ConfigureAwait(false) so continuations need not return to the
 * caller's context. QueryRecordsAsync collects query parameters in a dictionary, encodes them,
 * appends them to the base address and trims the fetched list to the requested size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
public partial class ApiClient {
internal static string EncodeQuery (IDictionary <System.String,System.String> query) => QueryStringFormatter.Format(query);

              /// <summary>
              /// Plain concatenation with no separator, so the first part must already end with the
              /// query mark.
              /// </summary>
              internal static string Combine (System.String first, System.String second) => first + second;

    public async System.Threading.Tasks.Task<System.Collections.Generic.List<QueryRecord>> QueryRecordsAsync (System.String FirstValue, System.String SecondValue, System.DateTime FromDate, System.DateTime ToDate, System.Int32 Limit) {
var query = new Dictionary < string, string > ();
query.Add("channel", FirstValue);
query.Add("period", SecondValue);
// The date range is sent only when both dates are set; if either is default, neither is added.
if (FromDate != default(DateTime) && ToDate != default(DateTime)) {
query.Add("end_date", ToDate.ToString("o"));
query.Add("start_date", FromDate.ToString("o"));
}
// Example: Limit 20 requests 30; Limit -1 or 95 requests 100.
var limit = Limit <= -1 || Limit >= 90 ? 100 : Limit + 10;
query.Add("limit", limit.ToString());
var url = Combine("https://api.twitch.tv/kraken/channels/videos?", EncodeQuery(query));
List < QueryRecord> records;
if (Limit == -1) {
records = await GetList<QueryRecord>(url, -1).ConfigureAwait(false);
}
else if (Limit <= 0) {
return new List < QueryRecord>();
}
else {
// Take trims any extra rows that the padded limit returned.
records = (await GetList<QueryRecord>(url, Limit).ConfigureAwait(false)).Take(Limit).ToList();
}
return records.Count > 0 ? records : new List < QueryRecord>();
}

    public async System.Threading.Tasks.Task<LeaderboardResponse> ReadRecordsAsync (System.Int32 Limit) {
return await SendPartAsync("https://api.example/records", Limit).ConfigureAwait(false);
}

    public async System.Threading.Tasks.Task<LeaderboardResponse> FetchItemAsync (System.Int32 Limit) {
return await SendPartAsync("https://api.example/items", Limit).ConfigureAwait(false);
}

    public async System.Threading.Tasks.Task<ApiResult> ReadItemAsync () {
var url = "https://api.example/result";
return await GetData<ApiResult>(url).ConfigureAwait(false);
}

    public async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<System.String>> EnumerateNamesAsync (System.String Key) {
var response =await GetData <DataResponse <UserSummary>>(Key).ConfigureAwait(false);
// Select is deferred, so the ids are read only when the caller enumerates.
return response.Data.Select(x => x.Id);
}
}
