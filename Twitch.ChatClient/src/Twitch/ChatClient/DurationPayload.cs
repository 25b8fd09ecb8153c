/*
 * A command payload holding one integer duration, written and read as JSON under the key
 * "duration" by Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Twitch.ChatClient
{
    public class DurationPayload : CommandBase
    {
        private int _duration;


        [JsonProperty("duration")]
        public int Duration
        {
            get
            {
                return _duration;
            }

            // The value is stored as given; no range check is made.
            set
            {
                _duration = value;
            }
        }
    }
}
