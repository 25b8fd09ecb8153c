/*
 * Event arguments that wrap one chat message and expose it read-only, serialized under the JSON
 * key "message".
 */
using Newtonsoft.Json;
using System;

namespace Twitch.ChatClient
{
    public class MessageEventArgs2 : EventArgs
    {
        private readonly ChatMessage3 _message;

        [JsonProperty("message")]
        public ChatMessage3 Message
        {
            get
            {
                return _message;
            }
        }

        /// <summary>
        /// Leaves Message null; the field is readonly, so only the other constructor can set it.
        /// </summary>
        public MessageEventArgs2() { }

        /// <summary>
        /// Создает аргументы события для сообщения чата.
        /// </summary>
        /// <param name="message">Сообщение чата.</param>
        public MessageEventArgs2(ChatMessage3 message)
        {
            _message = message;
        }
    }
}
