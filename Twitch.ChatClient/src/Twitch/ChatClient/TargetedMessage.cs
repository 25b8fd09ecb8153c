/*
 * A command payload pairing a message text with the ID of the message it refers to, serialized by
 * Newtonsoft.Json under the keys "targetMessageId" and "message".
 */
using Newtonsoft.Json;

namespace Twitch.ChatClient
{
    public class TargetedMessage : CommandBase
    {
        private string _targetMessageId;
        private string _message;

        [JsonProperty("targetMessageId")]
        public string TargetMessageId
        {
            get
            {
                return _targetMessageId;
            }

            // Null or empty IDs are stored as given; nothing here checks them.
            set
            {
                _targetMessageId = value;
            }
        }

        [JsonProperty("message")]
        public string Message
        {
            get
            {
                return _message;
            }

            set
            {
                _message = value;
            }
        }
    }
}
