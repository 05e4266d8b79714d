namespace Factories
{
    /// <summary>
    /// A source of change records: its listeners get a record for every change.
    /// </summary>
    public interface Recorder
    {
        void AddListener(ValueChangedHandler handler);

        void RemoveListener(ValueChangedHandler handler);
    }
}
