using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class PageLoader
{
    public async Task<PageRecord> CreatePageAsync(string pageName, string pageTitle, List<string> names, int revision)
    {
        JObject request = new JObject();
        request[Module.LookupSeparator<string>(-1011090251)] = pageName;
        request[Module.LookupUrl<string>(1864016417)] = pageTitle;

        JArray entries = new JArray();
        // Each name becomes its own single-field object; an empty list still sends an empty array.
        foreach (string name in names)
        {
            JObject entry = new JObject();
            entry[Module.LookupBase<string>(-3689516)] = name;
            entries.Add(entry);
        }

        request[Module.LookupBase<string>(594888979)] = entries;
        request[Module.LookupSeparator<string>(1519706987)] = revision;

        ApiResponse<PageRecord> response = await PostJsonAsync<ApiResponse<PageRecord>>(Module.LookupUrl<string>(279673837), request).ConfigureAwait(false);
        // Only the first stored record is returned; an empty Items list yields null instead of
        // throwing. A null Items list would still throw here.
        return response.Items.Count > 0 ? response.Items[0] : null;
    }

    public async Task<PageItem4> ExportItemAsync(PageItem4 item, string key)
    {
        if (item == null)
            return null;

        // The key is appended to the address as is, without any encoding.
        string url = Module.LookupUrl<string>(1183215409) + key;

        JObject request = new JObject();
        request[Module.LookupSeparator<string>(522164109)] = item.Name;
        request[Module.LookupPrefix<string>(1330059930)] = item.Title;
        request[Module.LookupBase<string>(2086180468)] = item.Count;
        request[Module.LookupSeparator<string>(448284023)] = item.Description;
        request[Module.LookupValue<string>(-1919873347)] = item.FirstOption;
        request[Module.LookupPrefix<string>(1002983580)] = item.SecondOption;
        request[Module.LookupValue<string>(1452831765)] = item.ThirdOption;

        // Each optional limit is sent only when present and enabled, and then as an enabled flag
        // plus its value; a disabled or null limit leaves both fields out of the request entirely.
        if (item.PrimaryLimit != null && item.PrimaryLimit.Enabled)
        {
            request[Module.LookupValue<string>(2011295042)] = true;
            request[Module.LookupBase<string>(667055458)] = item.PrimaryLimit.Amount;
        }

        if (item.SecondaryLimit != null && item.SecondaryLimit.Enabled)
        {
            request[Module.LookupUrl<string>(1358783538)] = true;
            request[Module.LookupUrl<string>(-677329828)] = item.SecondaryLimit.Interval;
        }

        if (item.DelaySetting != null && item.DelaySetting.Enabled)
        {
            request[Module.LookupSeparator<string>(-235187631)] = true;
            request[Module.LookupValue<string>(-1295708508)] = item.DelaySetting.Delay;
        }

        // The active flag is written only when true, so an inactive item sends no such field at
        // all.
        if (item.IsActive)
            request[Module.LookupPrefix<string>(1773853716)] = true;

        ListResponse<List<PageItem4>> response = await PostJsonAsync<ListResponse<List<PageItem4>>>(url, request).ConfigureAwait(false);
        // Exactly one item counts as success; zero or several items both return null, so callers
        // cannot tell an empty reply from an ambiguous one.
        return response.Items.Count == 1 ? response.Items[0] : null;
    }
}
