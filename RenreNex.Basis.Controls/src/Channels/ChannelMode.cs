namespace Channels
{
    /// <summary>
    /// What changed on a channel: its text, its default value, its connection, its settings or
    /// its primary value.
    /// </summary>
    public enum ChannelMode
    {
        Text,
        Default,
        Connected,
        Disconnected,
        Settings,
        Primary,
        h = Text
    }
}
