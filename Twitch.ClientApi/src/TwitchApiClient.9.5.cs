/*
 * Builds request strings or a JSON body from caller values, hands them to shared helpers and
 * returns their results. The three Send methods splice their arguments between fixed string
 * pieces, keeping argument order, and await _ar4LDmhJasR0jpeTi6BWYaMiutP. GetPollAsync fills a
 * three-field JObject and returns the first Poll of the response, or null.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<bool> SendConcatenatedRequestAsync(string firstPart, string secondPart) => await _ar4LDmhJasR0jpeTi6BWYaMiutP(Module.p<string>(-1014294486) + firstPart + Module.o<string>(-1468261753) + secondPart).ConfigureAwait(false);

    /// <summary>
    /// Fixed pieces and arguments alternate, each fixed piece coming before the argument that
    /// follows it, so firstPart, secondPart and thirdPart appear in that order.
    /// </summary>
    public async Task<bool> SendJoinedRequestAsync(string firstPart, string secondPart, string thirdPart) => await _ar4LDmhJasR0jpeTi6BWYaMiutP(string.Concat(new string[]
    {
        Module.r<string>(-864327376),
        firstPart,
        Module.p<string>(-2064283709),
        secondPart,
        Module.r<string>(-178418793),
        thirdPart
    })).ConfigureAwait(false);

    public async Task<bool> SendSuffixRequestAsync(string suffix) => await _ar4LDmhJasR0jpeTi6BWYaMiutP(Module.o<string>(-1347090203) + suffix).ConfigureAwait(false);

    async Task<Poll> GetPollAsync(_oBafZDRymR4drjunPAqnSf9yENe mode, string firstValue, string secondValue)
    {
        JObject body = new JObject();
        JToken firstToken = firstValue;
        body.Add(Module.o<string>(58499777), firstToken);
        JToken secondToken = secondValue;
        body.Add(Module.p<string>(-657439003), secondToken);
        // The status starts as one fixed value and changes to another only when mode equals the
        // enum's default value; every other mode keeps the first value.
        string status = Module.r<string>(-644132733);
        if (mode == default(_oBafZDRymR4drjunPAqnSf9yENe))
        {
            status = Module.p<string>(235955153);
        }
        JToken statusToken = status;
        body.Add(Module.q<string>(-605914353), statusToken);
        ApiResponse<Poll> response = await _bFBhsQxNEKMY4DbHL54dC7k1d1<ApiResponse<Poll>>(Module.q<string>(-624242537), body).ConfigureAwait(false);
        Poll result;
        // An empty list gives null instead of throwing. When the list holds several entries, only
        // the first is returned.
        if (response._SnZAwzDYeFL1qXLThnoBgb6r6al.Count > 0)
        {
            Poll poll = response._SnZAwzDYeFL1qXLThnoBgb6r6al[0];
            result = poll;
        }
        else
        {
            result = null;
        }
        return result;
    }
}
