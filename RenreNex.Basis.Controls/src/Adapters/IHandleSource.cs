/*
 * A keyed record notifier with get and set methods for an owner parameter reference and a storage
 * provider, plus add and remove methods for marked, batch started and batch completed
 * subscriptions.
 */
namespace Adapters
{
    public interface IHandleSource : App.Contexts.IKeyedItem, App.Events.IRecordNotifier
    {
        [System.Runtime.CompilerServices.SpecialName]
        global::App.ParameterReference Owner();

        [System.Runtime.CompilerServices.SpecialName]
        void SetOwner(global::App.ParameterReference p0);

        [System.Runtime.CompilerServices.SpecialName]
        global::Core.IStorageProvider GetProvider();

        [System.Runtime.CompilerServices.SpecialName]
        void SetProvider(global::Core.IStorageProvider p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddMarkedHandler(App.Events.RecordMarkHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveMarkedHandler(App.Events.RecordMarkHandler p0);

        /// <summary>
        /// Batch started and batch completed both take RecordBatchHandler, so one handler method
        /// can be subscribed to both of them.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        void AddBatchStartedHandler(App.Events.RecordBatchHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveBatchStartedHandler(App.Events.RecordBatchHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void AddBatchCompletedHandler(App.Events.RecordBatchHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveBatchCompletedHandler(App.Events.RecordBatchHandler p0);
    }
}
