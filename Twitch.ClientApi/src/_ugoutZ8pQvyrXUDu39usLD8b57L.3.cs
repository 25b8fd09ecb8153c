/*
 * Builds JSON variable objects and sends them through the class's request helpers. PostJsonAsync2
 * and PostJsonWithKeyAsync each set one key on a new JObject and pass it to FetchFirstItemAsync.
 * FetchFirstItemAsync joins its three parts into a URI, calls _0lVTaoOYKAAJWbEhHVYh3sAblD, and
 * returns the single result item or null. SendFlagsAsync sends only the flags that have a value,
 * through _M2zIbHxeqexSy9DLMnqwlFVCG3w.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class _ugoutZ8pQvyrXUDu39usLD8b57L
{
    public async Task<_99yoADnBHU03VefMIw1TIqWEXIL> PostJsonAsync2(
            string Endpoint,
            string channelOrUserLogin,
            string Suffix)
    {
        var variables = new JObject();
        variables[Module.o<string>(2126962871)] = Module.q<string>(1909063211);

        return await FetchFirstItemAsync(
            Endpoint,
            channelOrUserLogin,
            Suffix,
            variables
            ).ConfigureAwait(false);
    }

    public async Task<_99yoADnBHU03VefMIw1TIqWEXIL> PostJsonWithKeyAsync(
            string Endpoint,
            string Path,
            string Suffix)
    {
        var variables = new JObject();
        variables[Module.r<string>(-1311912555)] = Module.q<string>(-894666296);
        return await FetchFirstItemAsync(
            Endpoint,
            Path,
            Suffix,
            variables
            ).ConfigureAwait(false);
    }

    public async Task<_OvicYNEHhSMK5AkRzandJ7WMggE> SendFlagsAsync(
            string Endpoint,
            string Path,
            bool? FlagA,
            bool? FlagB,
            bool? FlagC)
    {
        // With all three flags null, no request is made and the method returns null.
        if (!FlagA.HasValue && !FlagB.HasValue && !FlagC.HasValue)
            return null;

        var variables = new JObject();
        if (FlagA.HasValue)
            variables[Module.r<string>(859613135)] = FlagA.GetValueOrDefault() == true && FlagA.HasValue;
        if (FlagB.HasValue)
            variables[Module.o<string>(-601530391)] = FlagB.GetValueOrDefault() == true && FlagB.HasValue;
        if (FlagC.HasValue)
            variables[Module.r<string>(570545583)] = FlagC.GetValueOrDefault() == true && FlagC.HasValue;

        return await _M2zIbHxeqexSy9DLMnqwlFVCG3w(Endpoint, Path, variables);
    }

    public async Task<_99yoADnBHU03VefMIw1TIqWEXIL> FetchFirstItemAsync(
        string Part1,
        string Part2,
        string Part3,
        JObject Payload)
    {
        // Each part follows its own fixed piece, so swapping arguments changes the URI.
        var uri = Module.o<string>(-1528001886) + Part1 + Module.r<string>(39579610) + Part2 + Module.s<string>(-187761481) + Part3;
        var gqlData = await _0lVTaoOYKAAJWbEhHVYh3sAblD<ApiResponse2<List<_99yoADnBHU03VefMIw1TIqWEXIL>>>(uri, Payload)
            .ConfigureAwait(false);

        // An empty list or two or more items both yield null rather than the first item.
        if (gqlData._957av2a6GsxhyIgfkXzYIqkdPUBA.Count == 1)
            return gqlData._957av2a6GsxhyIgfkXzYIqkdPUBA[0];
        return null;
    }
}
