namespace App.Contracts
{
    /// <summary>
    /// An element drawn on a page, whose status and position are watched through its notifier.
    /// </summary>
    public interface XmlElement
    {
        global::App.Contracts.IChangeNotifier GetNotifier();
    }
}
