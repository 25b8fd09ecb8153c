/*
 * Wraps a chat client base with room tracking, connection handlers and parsing of chat lines into
 * message options with emote entries. ConnectAsync and UpdateAsync attach the Started and Closed2
 * handlers only on success, and OnSocketClosed detaches them and clears Handlers, so each close
 * undoes one attach. Joined rooms are recorded only after the base join or part call completes.
 * LoadSettings builds options from a line and the tag source, then calls ParseTokens to find
 * emotes word by word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Twitch.ClientApi.Responses;

public partial class PageCache : IrcClientBase
{
	private string pendingName = "";

	private string currentRoom = "";

	private List<string> joinedRooms = new List<string>();

	private readonly Dictionary<string, string> tokenMap = new Dictionary<string, string>();

	private readonly Dictionary<string, string> settingsMap = new Dictionary<string, string>();

	private bool isEnabled = true;

	private bool isRunning = true;

	private CancellationTokenSource cancellationSource = CreateTokenSource();

	private DateTime lastConnectAttempt = DateTime.UtcNow.AddYears(-1);

	private readonly List<UserChannelEventArgs> outgoingQueue = new List<UserChannelEventArgs>();

	private readonly Dictionary<string, int> retryCounts = new Dictionary<string, int>();

	private readonly Dictionary<string, int> messageCounts = new Dictionary<string, int>();

	private CancellationTokenSource cancellationSource2 = CreateTokenSource();

	private DateTime lastSendTime = DateTime.UtcNow.AddYears(-1);

	private readonly List<UserChannelEventArgs> incomingQueue = new List<UserChannelEventArgs>();

	/// <summary>
	/// When clientApi is null, Options keeps whatever value the base constructor set.
	/// </summary>
	public PageCache(string reason = "", ClientOptions clientApi = null) : base(reason)
	{
		if (clientApi != null)
		{
			Options = clientApi;
		}
	}

	public async Task<bool> ConnectAsync(string reason = "", string value = "")
	{
		var result = await OpenAsync(reason, value);
		var connected = result;
		if (connected)
		{
			Started += HandleOpened;
			Closed2 += OnSocketClosed;
		}

		return connected;
	}

	private void OnSocketClosed(object sender, System.Net.WebSockets.WebSocketCloseStatus status)
	{
		Started -= HandleOpened;
		Closed2 -= OnSocketClosed;
		Handlers.Clear();
	}

	public void SetName(string name)
	{
		// The name is stored even when Options is null, so it is kept before any options exist.
		pendingName = name;
		if (Options != null)
		{
			ApplyName(Options, name);
		}
	}

	public bool ContainsEntry(string name)
	{
		// FirstOrDefault returns null when nothing matches, so a search for null is never reported
		// as found.
		return Handlers.FirstOrDefault(channel => channel == name) != null;
	}

	public async Task DisconnectAsync(string room)
	{
		// Despite the method's name, it joins the room and records it in joinedRooms.
		await JoinRoomAsync(room);

		joinedRooms.Add(room);
	}

	public async Task LeaveAsync(string room)
	{
		await PartRoomAsync(room);

		joinedRooms.Remove(room);
	}

	public async Task CloseAsync(string path)
	{
		// Repeats ValidateAsync until it reports true; since ValidateAsync always returns true,
		// the body runs once.
		for (;;)
		{
			var valid = await ValidateAsync(path);
			if (valid)
			{
				break;
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private CacheOptions LoadSettings(string line)
	{
		// Returns null when HasText matches the first value but not the second; otherwise an
		// options object is always built.
		if (HasText(line, Module.r<string>(-504578522)) && !HasText(line, Module.r<string>(1996346728)))
		{
			return null;
		}

		var options = new CacheOptions();
		var hasPrefix = HasText(line, Module.p<string>(1598401552));
		options.IsLoaded = true;
		// With the prefix, the body is TextFrom(line, 4) rather than the whole line.
		options.Body = hasPrefix ? TextFrom(line, 4) : line;
		options.Header = JoinText(new string[]
		{
			TextOf(tagSource), Module.p<string>(-110056666),
			TextOf(tagSource), Module.r<string>(1289463524),
			TextOf(tagSource), Module.r<string>(909187886)
		});
		options.Kind = Module.s<string>(-75573026);
		options.SourceValue = ValueOf(tagSource);
		options.SourceText = TextOf(tagSource);
		options.ConvertedSource = ConvertOf(tagSource);
		options.DisplayText = TextOf(tagSource);
		options.IsActive = true;
		options.IsVisible = true;
		options.IsReady = true;
		options.HasPrefix = hasPrefix;
		options.OriginalHeader = options.Header;

		if (settingsMap.ContainsKey(Module.s<string>(-215721897)))
		{
			options.SettingValue = settingsMap[Module.q<string>(1371980569)];
		}

		foreach (var setting in settingsMap)
		{
			// Add is called for every settingsMap pair, so any key already in Settings is not
			// skipped.
			options.Settings.Add(setting.Key, setting.Value);
		}

		options.Entries = ParseTokens(line);

		return options;
	}

	private List<Setting> ParseTokens(string line)
	{
		//Parse emotes
		var entries = new List<Setting>();

		var remaining = SpanOf(line);
		var position = 0;
		while (remaining.Length > 0)
		{
			// Words are split on single spaces, so two spaces in a row give an empty word that
			// advances position by one.
			var index = remaining.IndexOf(' ');
			ReadOnlySpan<char> word;
			if (index == -1)
			{
				word = remaining;
				remaining = ReadOnlySpan<char>.Empty;
			}
			else
			{
				word = remaining.Slice(0, index);
				remaining = remaining.Slice(index + 1);
			}

			var wordText = word.ToString();

			//Lookup emote name from tag
			if (tokenMap.TryGetValue(wordText, out string tokenId))
			{
				var entry = CreateParsedEntry(tokenId, wordText, position, position + LengthOf(wordText) - 1);

				//Add to output
				entries.Add(entry);
			}
			else
			{
				foreach (var provider in Handlers2)
				{
					if (!provider.TryParseEmotes(wordText, out var asset))
					{
						continue;
					}

					var record = CreateEntryRecord(asset.Id, asset.Name, asset.ImageUrl, position, position + LengthOf(wordText) - 1);

					//Add to output
					entries.Add(record);
					// The first provider that parses the word wins, and later providers are not
					// tried.
					break;
				}
			}

			// For "Kappa hi", index is 5, so position moves from 0 to 6, the start of "hi". On the
			// last word index is -1, which adds nothing, and the loop ends.
			position += index + 1;
		}

		return entries;
	}

	public async Task<bool> ValidateAsync(string endpoint)
	{
		return true;
	}

	public async Task<bool> SubscribeAsync(string target, string message)
	{
		return await OpenAsync(target, message);
	}

	public async Task<bool> TryAddAsync(string requestedKey, string suffix)
	{
		return await OpenAsync(requestedKey, suffix);
	}

	public async Task<bool> UpdateAsync(string host, string path, string clientPassword = null)
	{
		var result = await RequestAsync(host, path, clientPassword);

		// Success means the response type is exactly OkResponse; any other type leaves the
		// handlers unattached.
		var updated = result == typeof(OkResponse);
		if (updated)
		{
			Started += HandleOpened;
			Closed2 += OnSocketClosed;
		}

		return updated;
	}
}
