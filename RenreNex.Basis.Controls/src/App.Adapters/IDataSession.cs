/*
 * A disposable undoable unit of work that reports undo and redo availability, performs both, and
 * can combine with another session; it also exposes merged, pre-action and post-action flags and a
 * description.
 */
namespace App.Adapters
{
    public interface IDataSession : System.IDisposable
    {
        [System.Runtime.CompilerServices.SpecialName]
        bool CanUndo();

        [System.Runtime.CompilerServices.SpecialName]
        bool CanRedo();

        void Undo();

        void Redo();

        /// <summary>
        /// CanMerge pairs with Merge and CanAbsorb with Absorb, each taking the other session.
        /// </summary>
        bool CanMerge(IDataSession p0);

        bool CanAbsorb(IDataSession p0);

        void Merge(IDataSession p0);

        void Absorb(IDataSession p0);

        [System.Runtime.CompilerServices.SpecialName]
        bool IsMerged();

        [System.Runtime.CompilerServices.SpecialName]
        bool IsPostAction();

        [System.Runtime.CompilerServices.SpecialName]
        bool IsPreAction();

        [System.Runtime.CompilerServices.SpecialName]
        string Description();
    }
}
