/*
 * Each method passes its string arguments on to one Context call and returns a bool taken from
 * that call. Two of them also pass CurrentUser.Id, so they depend on a current user being set.
 */
using System.Threading.Tasks;

public partial class ShieldModeService : ChatClientBase
{
    public async Task<bool> ConfirmShieldActionAsync(string firstText, string secondText)
    {
        return await Context.ExistsAsync(firstText, secondText).ConfigureAwait(false);
    }

    public async Task<bool> CheckAsync(string firstText, string secondText)
    {
        return await Context.CheckAccessAsync(firstText, secondText).ConfigureAwait(false);
    }

    public async Task<bool> UpdateShieldSettingsAsync(string firstText, string secondText, string thirdText)
    {
        return await Context.CheckUserAccessAsync(firstText, CurrentUser.Id, secondText, thirdText);
    }

    public async Task<bool> HasChannelResultAsync(string firstText, string secondText, string thirdText, string fourthText)
    {
        // A literal 0 is passed as the fourth argument, and any non-null result counts as true.
        var result = await Context.FetchChannelAccessAsync(firstText, secondText, thirdText, 0, fourthText).ConfigureAwait(false);
        return result != null;
    }

    public async Task<bool> CheckConnectionAsync(string text)
    {
        // The check is made for the current user's Id.
        return await Context.VerifyUserAccessAsync(text, CurrentUser.Id).ConfigureAwait(false);
    }
}
