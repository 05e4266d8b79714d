namespace XmlParsing;

/// <summary>Represents the event arguments with a message.</summary>
[System.Serializable]
public class MessageEventArgs : System.EventArgs
{
    /// <summary>The message.</summary>
    internal string Message;

    /// <summary>The source of the message.</summary>
    internal string Source;

    /// <summary>Whether the message is handled.</summary>
    internal bool IsHandled;

    /// <summary>Get the message.</summary>
    public string GetMessage()
    {
        return Message;
    }

    /// <summary>Get the source of the message.</summary>
    public string GetSource()
    {
        // Returns null when no source was assigned, since nothing here gives it a default.
        return Source;
    }

    /// <summary>Get whether the message is handled.</summary>
    public bool GetIsHandled()
    {
        return IsHandled;
    }

    /// <summary>Set whether the message is handled.</summary>
    public void SetIsHandled(bool isHandled)
    {
        // Accepts false as well, so a listener can clear a flag that an earlier listener set.
        IsHandled = isHandled;
    }
}
