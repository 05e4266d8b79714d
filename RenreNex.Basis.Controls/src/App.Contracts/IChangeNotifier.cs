/*
 * Describes an object with a settable owner handle and a settable Point state. Each getter and
 * setter is a separate method overload. Changed and StateChanged are exposed as F# IEvent values.
 */
namespace App.Contracts
{
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IChangeNotifier
    {
        global::App.Contracts.OwnerHandle Owner();

        void Owner(global::App.Contracts.OwnerHandle value);

        global::Microsoft.FSharp.Control.IEvent<global::System.EventHandler, global::System.EventArgs> Changed();

        global::App.Contracts.Point State();

        void State(global::App.Contracts.Point value);

        global::Microsoft.FSharp.Control.IEvent<global::System.EventHandler, global::System.EventArgs> StateChanged();
    }
}
