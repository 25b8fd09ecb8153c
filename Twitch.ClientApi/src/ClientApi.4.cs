/*
 * Sends a ChannelFollows request and returns the response's first item, or null when empty. The
 * parameters map to differently named keys: title to targetLogin, author to cursor, priority to
 * first.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

public partial class ClientApi
{
	internal async Task<ItemSummary> PostFormAsync(string title, string author, List<string> tags, int priority)
	{
		JObject variables = new JObject();
		variables.Add("targetLogin", title);
		variables.Add("cursor", author);
		JArray nodeIDs = new JArray();
		// Each tag becomes its own object with one nodeIDs key, kept in input order; a null tags
		// list throws here.
		foreach (string nodeID in tags)
		{
			JObject item = new JObject();
			item.Add("nodeIDs", nodeID);
			nodeIDs.Add(item);
		}
		variables.Add("followerNodeIDs", nodeIDs);
		variables.Add("first", priority);
		ApiResponse<ItemSummary> result = await this._SiEyrqPujgChr0RgO6uO3pxBYzL<ApiResponse<ItemSummary>>("ChannelFollows", variables).ConfigureAwait(false);
		if (result._JtzivEa1D7HUq4tU2Kn33XBainG.Count > 0)
		{
			ItemSummary first = result._JtzivEa1D7HUq4tU2Kn33XBainG[0];
			return first;
		}
		else
		{
			return null;
		}
	}
}
