using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading.Tasks;

public partial class PageLoader
{
    #region Public Members

    /// <summary>
    /// Sends the settings that differ from the current ones and returns the updated result.
    /// </summary>
    /// <returns></returns>
    public async Task<CacheResult> SearchAsync(string lookupKey, bool? active, int? page, bool? archived2, int? limit, bool? deletedFlag, int? maxResults, bool? activeFlag, bool? archivedFlag, bool? locked2)
    {
        // Without a current record there is nothing to compare against, so no request is sent and
        // null is returned.
        var current = await LoadAsync(lookupKey).ConfigureAwait(false);
        if (current == null)
            return null;

        var body = new JObject();

        if (active.HasValue)
        {
            bool isActive = active.GetValueOrDefault();
            if (current.Active && isActive)
            {
                // While the switch is on and stays on, it is resent only when the number changes,
                // and then together with the number.
                if (current.Page != page)
                {
                    body[Module.LookupSeparator<string>(-973826774)] = isActive;
                    body[Module.o<string>(1791063445)] = page;
                }
            }
            else if (current.Active != isActive)
            {
                body[Module.LookupSeparator<string>(-973826774)] = isActive;
                // Turning the switch off sends a null number; turning it on sends the requested
                // one, which may itself be null.
                body[Module.o<string>(1791063445)] = isActive ? page : null;
            }
        }

        // Plain switches are sent only when the requested value differs from the current one; a
        // null argument leaves the setting untouched.
        if (activeFlag.HasValue)
        {
            bool isActiveFlag = activeFlag.GetValueOrDefault();
            if (current.ActiveFlag != isActiveFlag)
                body[Module.LookupPrefix<string>(361037682)] = isActiveFlag;
        }

        if (archivedFlag.HasValue)
        {
            bool isArchivedFlag = archivedFlag.GetValueOrDefault();
            if (current.ArchivedFlag != isArchivedFlag)
                body[Module.LookupPrefix<string>(876985573)] = isArchivedFlag;
        }

        if (locked2.HasValue)
        {
            bool isLocked = locked2.GetValueOrDefault();
            if (current.Locked2 != isLocked)
                body[Module.LookupPrefix<string>(-481986559)] = isLocked;
        }

        if (archived2.HasValue)
        {
            bool isArchived = archived2.GetValueOrDefault();
            if (current.Archived2 && isArchived)
            {
                // Same rule as the first switch: an unchanged on-switch is resent only with a
                // changed limit.
                if (current.Limit != limit)
                {
                    body[Module.LookupBase<string>(-1363975597)] = isArchived;
                    body[Module.LookupSeparator<string>(-1546478299)] = limit;
                }
            }
            else if (current.Archived2 != isArchived)
            {
                body[Module.LookupPrefix<string>(33961332)] = isArchived;
                body[Module.LookupBase<string>(-366344772)] = isArchived ? limit : null;
            }
        }

        if (deletedFlag.HasValue)
        {
            bool isDeleted = deletedFlag.GetValueOrDefault();
            // Same rule again: an unchanged on-switch is resent only with a changed maximum.
            if (current.DeletedFlag && isDeleted)
            {
                if (current.MaxResults != maxResults)
                {
                    body[Module.LookupBase<string>(-565870937)] = isDeleted;
                    body[Module.LookupUrl<string>(1588356055)] = maxResults;
                }
            }
            else if (current.DeletedFlag != isDeleted)
            {
                body[Module.o<string>(-26692235)] = isDeleted;
                body[Module.LookupSeparator<string>(1603185947)] = isDeleted ? maxResults : null;
            }
        }

        string url = Module.o<string>(-128886355) + lookupKey + Module.LookupSeparator<string>(-1445257044) + lookupKey;

        // The body may be empty when nothing differs; the request is still sent.
        var response = await SendJsonAsync<ApiResponse<CacheResult>>(url, body).ConfigureAwait(false);
        // Zero or several returned items are both treated as failure.
        if (response.Items.Count != 1)
            return null;

        return response.Items.First();
    }

    /// <summary>
    /// Applies the exact-match setting and reports whether the update succeeded.
    /// </summary>
    /// <returns></returns>
    public async Task<bool> KrakenTokenCheckAsync(string name, bool exactMatch)
    {
        // Only the exact-match switch is passed; every other setting is null and so left
        // unchanged.
        var result = await SearchAsync(name, null, null, null, null, null, null, exactMatch, null, null).ConfigureAwait(false);
        return (result != null);
    }

    #endregion
}
