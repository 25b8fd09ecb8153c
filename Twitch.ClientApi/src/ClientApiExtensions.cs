using System.Threading.Tasks;

public partial class ClientApi
{
    /// <summary>
    /// Looks up a viewer and applies the given values to them
    /// </summary>
    /// <param name="viewerName">The viewer to look up</param>
    /// <param name="target">What to update</param>
    /// <param name="value">The value to apply</param>
    /// <returns>false if the viewer was not found</returns>
    public async Task<bool> ApplyToViewer(string viewerName, string target, string value)
    {
        Viewer viewer = await GetViewer(viewerName).ConfigureAwait(false);
        // A missing viewer returns false without any update, so callers cannot tell it apart from
        // a failed update.
        if (viewer == null)
            return false;
        // The update is keyed by the looked-up Id rather than the viewer name.
        return await UpdateViewer(target, value, viewer.Id).ConfigureAwait(false);
    }
}
