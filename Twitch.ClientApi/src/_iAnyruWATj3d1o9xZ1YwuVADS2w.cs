/*
 * Builds request bodies and passes them to two helpers. Three methods join values into
 * "key=value&..." strings and return the helper's boolean. The other two send a name with a JSON
 * payload to a generic helper and return the first item of the response list, or null when that
 * list is empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Serilog;
using Common;

public partial class _iAnyruWATj3d1o9xZ1YwuVADS2w
	{
		public async Task<bool> SendRequestAsync(string Prefix, string Suffix)
		{
			// Prefix fills channel_id and Suffix fills emote_set_id, so "12" and "34" give
			// "channel_id=12&emote_set_id=34".
			var b = await _qnNqcncDZmlBIgJ2FS8W4XLalXbA(
				("channel_id=" + Prefix) +
				"&emote_set_id=" +
				Suffix).ConfigureAwait(false);
			
			return b;
		}

		public async Task<bool> SendPayloadAsync(string FirstPart, string SecondPart, string ThirdPart)
		{
			var b = await _qnNqcncDZmlBIgJ2FS8W4XLalXbA(
				string.Concat("channel_id=", FirstPart, "&emote_id=",
					SecondPart, "&emote_code=", ThirdPart)
				).ConfigureAwait(false);
			
			return b;
		}

		public async Task<bool> SendPathAsync(string Path)
		{
			var b = await _qnNqcncDZmlBIgJ2FS8W4XLalXbA("emote_id=" + Path).ConfigureAwait(false);
			
			return b;
		}

		public async Task<CachedPage> FetchFirstChoiceAsync(string FirstValue, string SecondValue, PredictionEndType2 EndType)
		{
			// Only the enum's default value selects the default type string; every other value
			// selects the other one.
			var type = EndType == default(PredictionEndType2) ? Module.Strings052__013_Type_Default : Module.Strings052__013_Type_Other;
			var obj = new JObject();
			obj.Add(Module.Strings010__013_Client_Id, FirstValue);
			obj.Add(Module.Strings010__013_Request_Id, SecondValue);
			obj.Add(Module.Strings052__013_Type, type);
			var b = await _2SbY7bF6P76g9znkfyyMac5YABk<Envelope<CachedPage>>(Module.Strings052__013_GraphQL, obj).ConfigureAwait(false);
			CachedPage by;
			// An empty list yields null instead of an index error.
			if (b._ZEgceyP2ID8mGv8bYF1XEobhaOC.Count > 0)
			{
				by = b._ZEgceyP2ID8mGv8bYF1XEobhaOC[0];
			}
			else
			{
				by = null;
			}
			
			return by;
		}

		public async Task<ItemList> EndPredictionAsync(PredictionEndType EndType, string UserId, Guid SessionId, Guid? FallbackSessionId)
		{
			// The JSON is assembled by hand; WinningOutcomeId is added only when FallbackSessionId
			// has a value, and either branch supplies the closing brace.
			var b = await _2SbY7bF6P76g9znkfyyMac5YABk<Envelope<ItemList>>(
				"end_prediction", $"{{\"EndCondition\":{((int)EndType).ToString()},\"TwitchUserId\":\"{UserId}\",\"PredictionId\":\"{SessionId.ToString()}\"" +
				(FallbackSessionId == null ? "}" : $",\"WinningOutcomeId\":\"{FallbackSessionId.ToString()}\"}}")).ConfigureAwait(false);
			ItemList by;
			if (b._ZEgceyP2ID8mGv8bYF1XEobhaOC.Count > 0)
			{
				by = b._ZEgceyP2ID8mGv8bYF1XEobhaOC[0];
			}
			else
			{
				by = null;
			}
			
			return by;
		}
	}
