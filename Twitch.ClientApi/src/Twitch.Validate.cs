using System.Collections.Generic;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    /// <summary>
    /// Validates the auth token without requiring any scopes.
    /// </summary>
    /// <param name="authToken">The auth token.</param>
    /// <returns><c>true</c> if the token is valid.</returns>
    public async Task<bool> ValidateToken(string authToken)
    {
        // An empty scope list means any token that validates passes, whatever its scopes.
        return await this.ValidateToken(authToken, new List<string>());
    }
}
