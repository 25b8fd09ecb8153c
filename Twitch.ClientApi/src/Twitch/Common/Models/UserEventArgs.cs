using System;
using Twitch.Common.Enums;

namespace Twitch.Common.Models
{
    /// <summary>The user a chat event is about; the base of the chat client's event payloads.</summary>
    public class UserEventArgs : EventArgs
    {
        public string UserId { get; set; }

        public string UserName { get; set; }

        public string DisplayName { get; set; }

        public ViewerRole Role { get; set; }

        public string SystemMessage { get; set; }

        public bool IsTest { get; set; }
    }
}
