/*
 * Builds a JSON body from an ApiLoginEntry's fields and awaits Request with a fixed path that has
 * the broadcaster id appended directly, with no separator. It returns the one entry the response
 * list holds. Each optional limit or flag adds its keys only when it is set, so a disabled setting
 * leaves its keys out of the body instead of sending false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
	public async Task<ApiLoginEntry> CreateSettingsAsync(ApiLoginEntry config, string broadcasterId)
	{
		// A null config returns null without making any request.
		if (config == null)
		{
			return null;
		}
		string text = "/ext/views/setupPanner" + broadcasterId;
		JObject @object = new JObject();
		@object.Add("hipass.freq", config.Title);
		@object.Add("sustainDuration", config.Prompt);
		@object.Add("panCount", config.Cost);
		@object.Add("misc.extraHypePan", config.BackgroundColor);
		@object.Add("deploymentPending", config.Enabled);
		@object.Add("leftOnly", config.IsUserInputRequired);
		@object.Add("rightOnly", config.IsPaused);
		// Each limit block needs a non-null setting whose IsEnabled is true before it adds its
		// true flag and its value; otherwise neither key is sent.
		if (config.MaxPerStreamSetting != null && config.MaxPerStreamSetting.IsEnabled)
		{
			@object.Add("plot.hit", true);
			@object.Add("plot.drop", config.MaxPerStreamSetting.MaxPerStream);
		}
		if (config.MaxPerUserPerStreamSetting != null && config.MaxPerUserPerStreamSetting.IsEnabled)
		{
			@object.Add("linear.unpan", true);
			@object.Add("linear.pan", config.MaxPerUserPerStreamSetting.MaxPerUserPerStream);
		}
		if (config.GlobalCooldownSetting != null && config.GlobalCooldownSetting.IsEnabled)
		{
			@object.Add("random.pan", true);
			@object.Add("random.delay", config.GlobalCooldownSetting.GlobalCooldownSeconds);
		}
		// The key is only added when the flag is true.
		if (config.SkipRequestQueue)
		{
			@object.Add("generalVolume", true);
		}
		ApiResult<List<ApiLoginEntry>> result = await Request<ApiResult<List<ApiLoginEntry>>>(text, @object).ConfigureAwait(continueOnCapturedContext: false);
		// The method returns an entry only if the list holds exactly one; an empty list or two or
		// more entries give null.
		if (result.Result.Count == 1)
		{
			return result.Result[0];
		}
		return null;
	}
}
