/*
 * A record notifier that reports whether it is active and lets handlers subscribe to and leave
 * active changed notifications.
 */
namespace App.Contexts
{
    public interface IIndexSource : App.Events.IRecordNotifier
    {
        [System.Runtime.CompilerServices.SpecialName]
        bool IsActive();

        [System.Runtime.CompilerServices.SpecialName]
        void AddActiveChanged(App.Events.RecordBatchHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveActiveChanged(App.Events.RecordBatchHandler p0);
    }
}
