/*
 * Describes a change context that is also a completion source. It exposes an untyped dictionary
 * source, a completed count and an Updated event, and tests a box, a point or a from/to range for
 * a match.
 */
namespace App.Bases
{
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public interface IChangeContext : global::App.Contracts.ICompletionSource
    {
        global::System.Collections.IDictionary Source();

        int Completed();

        global::Microsoft.FSharp.Control.IEvent<global::System.EventHandler<global::System.EventArgs>, global::System.EventArgs> Updated();

        bool Matches(global::App.Contracts.Box box);

        bool Matches(global::App.Contracts.Point point);

        bool InRange(double from, double to);
    }
}
