// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using Microsoft.FSharp.Core;

namespace Simulation.Qualeto.Basic
{
    /// <summary>A plain mutable reference within a run, with no signal of its changes.</summary>
    public sealed class Ref<T>
    {
        internal Ref(T value)
        {
            Value = value;
        }

        internal T Value { get; set; }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class RefModule
    {
        public static Simulation<Ref<T>> Create<T>(T value) => new Simulation<Ref<T>>(FuncConvert.FromFunc<Run, Ref<T>>(r => new Ref<T>(value)));

        public static Eventive<T> Read<T>(Ref<T> r) => new Eventive<T>(FuncConvert.FromFunc<Point, T>(p => r.Value));

        public static Eventive<Unit> Write<T>(T value, Ref<T> r) =>
            new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                r.Value = value;
                return null;
            }));
    }
}
