namespace App.Contracts
{
    /// <summary>
    /// A step of a patch that can be executed, undone and combined with another step.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IPatchStep : global::System.IDisposable
    {
        /// <summary>
        /// Runs the step against the given marker and mode; Undo takes the same pair and must
        /// reverse its effect.
        /// </summary>
        void Execute(global::App.Contracts.Marker marker, global::App.Contracts.ElementMode mode);

        void Undo(global::App.Contracts.Marker marker, global::App.Contracts.ElementMode mode);

        /// <summary>
        /// Combine should only be called after CanCombine has returned true for the same other
        /// step.
        /// </summary>
        bool CanCombine(global::App.Contracts.IPatchStep other);

        global::App.Contracts.IPatchStep Combine(global::App.Contracts.IPatchStep other);

        bool IsActive { get; }

        bool IsCompound { get; }

        bool IsEmpty { get; }

        /// <summary>
        /// Counts how many recorder slots the step takes; the recorder pads with filler records for
        /// any weight above one.
        /// </summary>
        int Weight { get; }
    }
}
