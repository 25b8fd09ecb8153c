namespace Twitch.ChatClient
{
    /// <summary>
    /// Представляет статус подключения.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>Производится подключение к чату.</summary>
        Connecting,

        /// <summary>Подключение полностью установлено и активно.</summary>
        Connected,

        /// <summary>Соединение разорвано.</summary>
        Disconnected
    }
}
