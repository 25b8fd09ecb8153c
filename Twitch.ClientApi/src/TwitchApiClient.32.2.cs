/*
 * Sends channel settings and reports the outcome as a bool. SetDescriptionAsync posts a JSON body
 * holding one description field. The other two methods each fill one pair of arguments of a shared
 * helper, leave the rest null, and count a non-null CharityItem as success.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Exceptions;
using Twitch.Common.Helpers;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
		public async Task<bool> SetDescriptionAsync(string address, string jsonValue)
		{
			bool result;
			try
			{
				// The address is appended to a fixed prefix, so "abc" becomes "active/abc" before
				// ToUri runs.
				string text = ("active/" + address).ToUri();
				JObject jobject = new JObject();
				jobject.Add("description", JToken.FromObject(jsonValue));
				// The returned value is ignored; success means the call finished without throwing
				// TwitchApiError.
				await this._Ec4cZRU8f4nAbUokte2kc4Ly9Be<bool>(text, jobject).ConfigureAwait(false);
				result = true;
			}
			catch (TwitchApiError)
			{
				result = false;
			}
			return result;
		}

		public async Task<bool> ApplyChannelIdAsync(string channelName, int channelId, bool isEnabled)
		{
			bool result;
			// An id missing from the known set logs a warning and returns false without any
			// request.
			if (!this._t4YRJjawKVkP5LKFFJtPxbeH5SH.Contains(channelId))
			{
				Log.Warning(string.Format("I dont know all list {0} run", channelId));
				result = false;
			}
			else
			{
				// isEnabled and channelId go in the sixth and seventh arguments.
				CharityItem charityItem = await this._1oSdG5yHpKSyiuRbwjzutlwi8qy(channelName, default(bool?), default(int?), default(bool?), default(int?), new bool?(isEnabled), new int?(channelId), default(bool?), default(bool?), default(bool?)).ConfigureAwait(false);
				result = (charityItem != null);
			}
			return result;
		}

		public async Task<bool> TimeoutAsync(string channelName, int viewerCount, bool isEnabled)
		{
			bool result;
			try
			{
				// Accepts 0 to 129600 inclusive; -1 or 129601 logs a warning and returns false
				// without a request.
				if (viewerCount > 129600 || viewerCount < 0)
				{
					Log.Warning(string.Format("Timeout should be between 1 to 2 Weeks, Your input is: {0}", viewerCount));
					result = false;
				}
				else
				{
					// isEnabled and viewerCount go in the fourth and fifth arguments.
					CharityItem charityItem = await this._1oSdG5yHpKSyiuRbwjzutlwi8qy(channelName, default(bool?), default(int?), new bool?(isEnabled), new int?(viewerCount), default(bool?), default(int?), default(bool?), default(bool?), default(bool?)).ConfigureAwait(false);
					result = (charityItem != null);
				}
			}
			catch (TwitchApiError)
			{
				result = false;
			}
			return result;
		}
}
