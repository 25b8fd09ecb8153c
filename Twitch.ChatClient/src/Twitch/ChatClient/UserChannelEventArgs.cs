/*
 * Event arguments naming a user account and a channel, both settable and serialized under the JSON
 * keys "user" and "channel".
 */
using Newtonsoft.Json;
using System;

namespace Twitch.ChatClient
{
    public class UserChannelEventArgs : EventArgs
    {
        private Account _user;
        private string _channel;

        [JsonProperty("user")]
        public Account User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
            }
        }

        [JsonProperty("channel")]
        public string Channel
        {
            get
            {
                return _channel;
            }

            // The channel string is stored unchanged; null is accepted.
            set
            {
                _channel = value;
            }
        }
    }
}
