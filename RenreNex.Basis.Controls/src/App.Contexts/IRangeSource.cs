/*
 * A record notifier that reports a length and lets handlers subscribe to and leave touched
 * notifications through RecordTouchedHandler.
 */
namespace App.Contexts
{
    public interface IRangeSource : App.Events.IRecordNotifier
    {
        [System.Runtime.CompilerServices.SpecialName]
        int GetLength();

        [System.Runtime.CompilerServices.SpecialName]
        void AddTouchedHandler(App.Events.RecordTouchedHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveTouchedHandler(App.Events.RecordTouchedHandler p0);
    }
}
