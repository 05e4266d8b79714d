namespace App.Operations
{
    /// <summary>
    /// What the undo register acts on: the target it forwards to, whether it accepts an operation,
    /// is ready or may close, and the default execute and undo.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IOperationTarget
    {
        IOperationTarget GetTarget();

        bool CanAccept();

        bool IsReady();

        bool CanClose();

        void ApplyChange(global::App.Contracts.IUndoable change);

        void ExecuteDefault();

        void UndoDefault();
    }
}
