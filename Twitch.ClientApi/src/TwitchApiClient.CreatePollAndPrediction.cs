/*
 * Creates polls and predictions by building a JSON body that starts with broadcaster_id and
 * awaiting Request with a fixed path. Each method returns the first item of the response's Data
 * list, or null when that list is empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
	public async Task<Poll> CreatePollAsync(string broadcasterId, JObject body)
	{
		JObject @object = new JObject();
		@object["broadcaster_id"] = broadcasterId;
		// Merge runs after broadcaster_id is set, so a non-null broadcaster_id inside body
		// replaces the argument's value.
		@object.Merge(body);
		Poll poll = (await Request<DataResponse<Poll>>("polls", @object).ConfigureAwait(continueOnCapturedContext: false)).Data.FirstOrDefault();
		return poll;
	}

	public async Task<Prediction> CreatePredictionAsync(string broadcasterId, string title, List<string> outcomes, int predictionWindow)
	{
		JObject @object = new JObject();
		@object["broadcaster_id"] = broadcasterId;
		@object["title"] = title;
		// Each outcome string becomes an object with a single title, so ["Yes","No"] becomes
		// [{"title":"Yes"},{"title":"No"}], and an empty list sends an empty array.
		JArray jArray = new JArray();
		using (List<string>.Enumerator enumerator = outcomes.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				string current = enumerator.Current;
				JObject jObject = new JObject();
				jObject["title"] = current;
				jArray.Add(jObject);
			}
		}
		@object["outcomes"] = jArray;
		// This code sends predictionWindow unchanged, with no range check.
		@object["prediction_window"] = predictionWindow;
		Prediction prediction = (await Request<DataResponse<Prediction>>("predictions", @object).ConfigureAwait(continueOnCapturedContext: false)).Data.FirstOrDefault();
		return prediction;
	}
}
