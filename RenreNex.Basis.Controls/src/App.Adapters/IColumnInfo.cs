/*
 * A component that reports enabled, record and capture states, records into a data session, can
 * suspend and resume, and returns another IColumnInfo from GetManager.
 */
namespace App.Adapters
{
    public interface IColumnInfo
    {
        [System.Runtime.CompilerServices.SpecialName]
        IColumnInfo GetManager();

        [System.Runtime.CompilerServices.SpecialName]
        bool IsEnabled();

        [System.Runtime.CompilerServices.SpecialName]
        bool CanRecord();

        [System.Runtime.CompilerServices.SpecialName]
        bool CanCapture();

        void Record(IDataSession p0);

        void Suspend();

        void Resume();
    }
}
