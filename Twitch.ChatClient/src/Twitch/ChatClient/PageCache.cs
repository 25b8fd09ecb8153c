/*
 * Delegates page and entry lookups to Options, passing the session token each time. It also sends
 * join and leave lines for lowercased names, joining only when ContainsEntry lacks the name and
 * leaving only when it has it.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Serilog;

using Twitch.Common;

namespace Twitch.ChatClient
{
    public partial class PageCache : IrcClientBase
    {
        public async Task<PageData> FetchPageAsync()
        {
            // With no connection the caller gets null instead of a page; the entry lookups below
            // make no such check.
            if (!IsConnected2)
                return null;

            var b = await Options.GetPageAsync(Session.GetToken()).ConfigureAwait(false);
            return b;
        }

        public async Task<bool> CheckEntryAsync(string entryName)
        {
            var b = await Options.HasEntryAsync(entryName, Session.GetToken());
            return b;
        }

        public async Task<CachedPage> FetchEntryAsync(string name)
        {
            return await Options.GetEntryAsync(name, Session.GetToken());
        }

        public async Task JoinAsync(string path)
        {
            // Lowercasing first means the ContainsEntry check and the sent line use the same form,
            // so "Foo" and "foo" count as one name.
            path = path.ToLower();

            if(false == ContainsEntry(path))
            {
                Log.Debug($"PageCache JoinAsync(displayName: {Username}, login: {path}");
                await SendLineAsync("" + path);
            }
        }

        public async Task LeaveAsync(string name)
        {
            name = name.ToLower();

            if(true == ContainsEntry(name))
            {
                Log.Debug($"PageCache LeaveAsync(displayName: {Username}, login: {name}");
                await SendLineAsync("" + name);
            }
        }
    }
}
