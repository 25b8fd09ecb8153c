/*
 * Builds a role-tagged viewer list for a channel and fetches a plain chatter list, each through
 * awaited requests. GetViewerListAsync puts the source viewer's name into a URL, awaits the rows,
 * then awaits two name lists, and maps each row into a new Viewer. Static helpers wrap the Viewer
 * accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common;
using Twitch.Common.Enums;

public partial class PageLoader
{
	private async Task<List<Chatter>> GetChattersAsync()
	{
		ApiResponse3<Chatter> response = await this._4Q0BCboboDjZWKOqUrJibmqhcIh<ApiResponse3<Chatter>>(Module.q<string>(1324510139)).ConfigureAwait(false);
		return response._1wW7HhmavuxzLVYAoCjFwkIhNeK.ToList<Chatter>();
	}

	private async Task<List<Viewer>> GetViewerListAsync(Viewer source)
	{
		string url = JoinStrings(new string[] { Module.r<string>(-2114726704), GetName(source), Module.p<string>(-1036636166), GetName(source), Module.p<string>(-342624487) });
		List<Row> results = await this._EnLI3LbMYQ8RvZU0lCcw5eOzbDk<Row>(url, -1);
		IEnumerable<Viewer> sourceItems = await this._4ZiDUwUcMQ6i3B8ghDdDmkvyVthA(GetName(source)).ConfigureAwait(false);
		IEnumerable<Viewer> vips = await this._gebPH2zDaQDAxBYv2DevM1fafXq(GetName(source)).ConfigureAwait(false);
		List<Viewer> viewers = new List<Viewer>();
		// Cleared only when a row's name equals the source's name; if it is still true after the
		// loop, the source is added.
		bool sourceMissing = true;
		foreach (Row row in results)
		{
			Viewer viewer = CreateViewer();
			SetLogin(viewer, row._EpNTiwlzNf706bSnaLKmzksxFWd);
			SetId(viewer, row.Id);
			SetDisplayName(viewer, row.Name);
			// Checks run in this order, so a name found in both lists gets Moderator, never Vip.
			if (IsSameName(GetName(viewer), GetName(source)))
			{
				SetRole(viewer, ViewerRole.Broadcaster);
				sourceMissing = false;
			}
			else if (sourceItems.Any((Viewer item) => GetName(item) == GetName(viewer)))
			{
				SetRole(viewer, ViewerRole.Moderator);
			}
			else if (vips.Any((Viewer item) => GetName(item) == GetName(viewer)))
			{
				SetRole(viewer, ViewerRole.Vip);
			}
			else
			{
				SetRole(viewer, ViewerRole.Viewer);
			}
			viewers.Add(viewer);
		}
		if (sourceMissing)
		{
			// For example, rows a and b without the source give source, a, b; the source object
			// goes in as passed, with its role unchanged.
			viewers.Insert(0, source);
		}
		return viewers;
	}

	private static string GetName(Viewer viewer)
	{
		return viewer._Z5Mbas6kEM9AJfna3yZhIg4IAN2();
	}

	private static string JoinStrings(string[] parts)
	{
		return string.Concat(parts);
	}

	private static Viewer CreateViewer()
	{
		return new Viewer();
	}

	private static void SetLogin(Viewer viewer, string value)
	{
		viewer._YCd3AtS1yOfwcSjJLV9bc80p7zc(value);
	}

	private static void SetId(Viewer viewer, string value)
	{
		viewer._rAyyqnFl0SH5s1zBWhLh2Sg1j7B(value);
	}

	private static void SetDisplayName(Viewer viewer, string value)
	{
		viewer._SA5VnxeTjXn042dyOFkAA4DEFAg(value);
	}

	private static bool IsSameName(string first, string second)
	{
		// The string == operator compares by ordinal, so names differing only in case do not
		// match.
		return first == second;
	}

	private static void SetRole(Viewer viewer, ViewerRole role)
	{
		viewer._S2o8L2plLqsEOSnEVzlFFUJKtR(role);
	}
}
