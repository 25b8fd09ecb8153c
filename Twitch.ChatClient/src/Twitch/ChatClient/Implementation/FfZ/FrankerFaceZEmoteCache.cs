/*
 * Keeps two name-keyed emote tables, one global and one for a single channel, which
 * FetchEmotesAsync fills from two HTTP requests and TryGetEmote reads. SetRoomAndChannel should be
 * called first: the room id is appended to the second request path, and the channel name decides
 * whether that room's set is accepted. Each fetch clears both tables first and logs network, HTTP
 * and cancellation errors instead of throwing, so a failed request leaves its table empty.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.Common.Models.Api.FrankerfazZ;
using Newtonsoft.Json;
using Serilog;
using Twitch.Common.Models.Api;
using Twitch.Common.Models;

namespace Twitch.ChatClient.Implementation.FfZ
{
	public class FrankerFaceZEmoteCache : ChatModule
	{
		private const string ApiBaseUrl = "https://api.frankerfacez.com/v1/";
		
		/// <summary>
		/// Relative paths passed to GetAsync below are resolved against this base address; the
		/// client lives as long as the object and is disposed in the finalizer.
		/// </summary>
		private readonly HttpClient _httpClient 
			= new HttpClient() { BaseAddress = new Uri(Module.r<string>(337615176)) };

		/// <summary>
		/// Keyed by emote name; the first emote seen under a name wins and later duplicates are
		/// logged and skipped.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<string, ChatEmote> _globalEmotes 
			= new System.Collections.Generic.Dictionary<string, ChatEmote>();
		
		private readonly System.Collections.Generic.Dictionary<string, ChatEmote> _channelEmotes 
				= new System.Collections.Generic.Dictionary<string, ChatEmote>();

		private string _roomId;
		private string _channelName;

		~FrankerFaceZEmoteCache()
		{
			_httpClient.Dispose();
		}

		public string Source { get; } = Module.o<string>(-1138652786);

		/// <summary>
		/// Only stores the values; nothing is fetched until FetchEmotesAsync runs.
		/// </summary>
		public void SetRoomAndChannel(string roomId, string channelName)
		{
			_roomId = roomId;
			_channelName = channelName;
		}

		public async Task FetchEmotesAsync()
		{
			// Clearing before the requests means an unsuccessful or failed response yields empty
			// tables rather than stale ones.
			_globalEmotes.Clear();
			_channelEmotes.Clear();

			try
			{
				var response = await _httpClient.GetAsync(Module.s<string>(2094932732));

				// A non-success status code skips the global set without logging anything.
				if (response.IsSuccessStatusCode)
				{
					var json = await response.Content.ReadAsStringAsync();
					var emoteSets = JsonConvert.DeserializeObject<EmoteSetResponse>(json);

					_globalEmotes.Clear();

					//данные по глобальному набору
					foreach (var setId 
						in emoteSets.DefaultSets)
					{
						//если данных не получили, но пропускаем
						if (!emoteSets.Sets.ContainsKey(setId.ToString()))
							continue;

						foreach (var emoticon 
							in emoteSets.Sets[
								setId.ToString()].Emoticons)
						{
							var emote = new ChatEmote
							{
								Type = Module.s<string>(-1439910035),
								Name = emoticon.Name,
								Url = Module.p<string>(-2081187424) + emoticon.Urls.Last().Value                            
							};

							//если уже есть, то пропускаем
							if (_globalEmotes.ContainsKey(
								emoticon.Name))
							{
								Log.Error(Module.o<string>(-1348889597) + 
								          emoticon.Name + Module.q<string>(453343532));
								continue;
							}

							_globalEmotes.Add(
								emoticon.Name, emote);
						}
					}
				}
			}
			catch (WebException webException)
			{
				Log.Error(webException, Module.s<string>(1789387380));
			}
			catch (HttpRequestException httpRequestException)
			{
				Log.Error(httpRequestException, Module.s<string>(1789387380));
			}
			catch (TaskCanceledException canceledException)
			{
				Log.Error(canceledException, Module.o<string>(157472340));
			}

			// A separate try block lets the channel request still run when the global request
			// throws.
			try
			{
				var roomResponseMessage = 
					await _httpClient.GetAsync(Module.o<string>(-311587246) + _roomId);

				if (roomResponseMessage.IsSuccessStatusCode)
				{
					var roomJson = await roomResponseMessage.Content.ReadAsStringAsync();
					var roomResponse = JsonConvert.DeserializeObject<RoomResponse>(roomJson);

					//если данных не получили, но пропускаем
					if (!roomResponse.Sets.ContainsKey(
						    roomResponse.Room.Set.ToString()))
						return;

					//если нет канала, то стоп
					if (roomResponse.Room.TwitchName
						    != _channelName)
						return;

					_channelEmotes.Clear();

					//данные по каналу
					foreach (var emoticon 
						in roomResponse.Sets[
							roomResponse.Room.Set.ToString()].Emoticons)
					{
						var emote = new ChatEmote
						{
							Type = Module.s<string>(-756766085),
							Name = emoticon.Name,
							Url = Module.q<string>(-275509396) + emoticon.Urls.Last().Value
						};

						//если уже есть, то пропускаем
						if (_channelEmotes.ContainsKey(
							emoticon.Name))
						{
							Log.Error(Module.q<string>(1819492801) + 
							          emoticon.Name + Module.p<string>(-1986370336));
							continue;
						}

						_channelEmotes.Add(
							emoticon.Name, emote);
					}
				}
			}
			catch (WebException webException)
			{
				Log.Error(webException, Module.r<string>(-385174392));
			}
			catch (HttpRequestException httpRequestException)
			{
				Log.Error(httpRequestException, Module.r<string>(-385174392));
			}
			catch (TaskCanceledException canceledException)
			{
				Log.Error(canceledException, Module.r<string>(-1104246413));
			}
		}

		/// <summary>
		/// Global emotes are checked first, so a channel emote with the same name as a global one
		/// is never returned; on a miss emote is left as default.
		/// </summary>
		public bool TryGetEmote(string name, out ChatEmote emote)
		{
			//поиск в глобальном наборе
			if (_globalEmotes.TryGetValue(name, out emote))
				return true;

			//поиск по каналу
			if (_channelEmotes.TryGetValue(name, out emote))
				return true;

			return false;
		}
	}
}
