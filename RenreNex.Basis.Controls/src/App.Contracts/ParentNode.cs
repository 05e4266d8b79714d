namespace App.Contracts
{
    /// <summary>
    /// A node that hosts a register of actions: it runs, undoes and applies operations and opens
    /// and closes named documents for them.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface ParentNode
    {
        bool CanRun(global::App.Contracts.Marker marker);

        bool CanClose();

        void Execute(global::App.Contracts.Marker marker);

        void Undo(global::App.Contracts.Marker marker);

        global::Microsoft.FSharp.Core.FSharpOption<global::App.Contracts.ParentNode> GetHost();

        void Apply(global::App.Contracts.IOperationSource operation);

        void Open(string name);

        void Open(string name, bool flag);

        void Close();

        void SetActive(bool active);

        void Reset();
    }
}
