/*
 * Builds small JSON request bodies and hands them to DoReq or DoClientApi, awaiting each call with
 * ConfigureAwait(false). GetChatConnection differs: it assembles a request path from fixed
 * segments and its arguments, sends the caller's body, and returns the lone list element or null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System.Linq;
using Serilog;
using Module = Twitch.Communication.Utils.Module;

public partial class TwitchApiClient
{
	protected async Task<ApiResponse3> DoFollow(string channelId, string resourceName, bool flag)
	{
		JObject obj = new JObject();
		// The flag is stored as a JSON boolean under one key, so the body holds only that field.
		obj[Module.q<string>(-470294554)] = flag;
		return await DoReq(channelId, resourceName, obj).ConfigureAwait(false);
	}
	public async Task<ChannelEmoteInfo> SendHeaders(string endpoint, string category, string id)
	{
		JObject obj = new JObject();
		obj[Module.r<string>(-811077741)] = Module.q<string>(497209333);
		return await DoClientApi(endpoint, category, id, obj).ConfigureAwait(false);
	}
	public async Task<ChannelEmoteInfo> PostBody(string endpoint, string category, string id)
	{
		JObject obj = new JObject();
		obj[Module.q<string>(1005371380)] = Module.q<string>(-553504853);
		return await DoClientApi(endpoint, category, id, obj).ConfigureAwait(false);
	}
	public async Task<ChannelEmoteInfo> GetChatConnection(string channel, string partTwo, string partThree, JObject body)
	{
		// Fixed segments alternate with channel, partTwo and partThree in that order, so swapping
		// arguments changes the path.
		string str = string.Concat(new string[] { Module.p<string>(54088656), channel, Module.r<string>(-422406947), partTwo, Module.o<string>(1129958447), partThree });
		ApiResponse2<List<ChannelEmoteInfo>> chatConnections = await this.DoClientApi<ApiResponse2<List<ChannelEmoteInfo>>>(str, body).ConfigureAwait(false);
		ChannelEmoteInfo result;
		// Only a list with exactly one element yields a result; zero or several elements both
		// return null.
		if (chatConnections.Model.Count == 1)
		{
			result = chatConnections.Model[0];
		}
		else
		{
			result = null;
		}
		return result;
	}
}
