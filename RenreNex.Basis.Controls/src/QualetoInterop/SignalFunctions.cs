using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using SignalData = Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;

namespace QualetoInterop;

/// Functions over arrays of signals that deliver named records.
[RequireQualifiedAccess]
[CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
[CompilationMapping(SourceConstructFlags.Module)]
public static class SignalFunctions
{
    /// Get the underlying array of signals.
    public static Boxed<SignalData> GetSignal(AwaitSignal signal) => signal.Signal;

    /// Combine the specified signals into one array of the given dimension.
    public static AwaitSignal MergeArray(int count, AwaitSignal[] signals)
    {
        // An empty input is rejected before combining, so ArrayOps.CombineAll never sees zero
        // elements.
        if (signals.Length == 0)
        {
            throw new DefinitionError("The array has zero length.");
        }
        Boxed<SignalData>[] sources = signals.Select(s => s.Signal).ToArray();
        return AwaitSignal.Create(ArrayOps.CombineAll(count, sources));
    }

    /// Take the element with the specified index.
    public static AwaitSignal Take(AwaitSignal signal, int index) =>
        AwaitSignal.Create(ArrayOps.GetElement(signal.Signal, index));

    /// Get the start indices of the array.
    public static Cell<int> Peek(AwaitSignal signal) =>
        Cell<int>.Create(ArrayOps.GetStartIndices(signal.Signal));

    /// Get the start index of the array in the specified dimension.
    public static Cell<int> PeekN(AwaitSignal signal, int dimension) =>
        Cell<int>.Create(ArrayOps.GetStartIndexAt(signal.Signal, dimension));

    /// Get the end indices of the array.
    public static Cell<int> Drop(AwaitSignal signal) =>
        Cell<int>.Create(ArrayOps.GetEndIndices(signal.Signal));

    /// Get the end index of the array in the specified dimension.
    public static Cell<int> DropN(AwaitSignal signal, int dimension) =>
        Cell<int>.Create(ArrayOps.GetEndIndexAt(signal.Signal, dimension));

    /// Get the lower bounds of the array.
    public static Cell<int> Last(AwaitSignal signal) =>
        Cell<int>.Create(ArrayOps.GetLowerBounds(signal.Signal));

    /// Get the lower bound of the array in the specified dimension.
    public static Cell<int> LastN(AwaitSignal signal, int dimension) =>
        Cell<int>.Create(ArrayOps.GetLowerBoundAt(signal.Signal, dimension));

    /// Get the number of dimensions of the array.
    public static int Count(AwaitSignal signal) => ArrayOps.GetCount(signal.Signal);

    /// A signal that never fires.
    public static AwaitSignal Empty() =>
        AwaitSignal.Create(Boxed<SignalData>.Create(SignalModule.Empty<Arrival<FSharpMap<string, object>>>()));

    /// Merge two scalar signals.
    public static AwaitSignal Merge(AwaitSignal x, AwaitSignal y)
    {
        // Both inputs must be scalar signals; GetScalar is applied to each before
        // SignalModule.Merge joins them into one signal.
        SignalData first = ArrayOps.GetScalar(x.Signal);
        SignalData second = ArrayOps.GetScalar(y.Signal);
        return AwaitSignal.Create(Boxed<SignalData>.Create(SignalModule.Merge(first, second)));
    }

    /// A signal fired with exponential delays whose mean is given by the specified dynamics.
    public static AwaitSignal FromDynamics(Dynamics<double> mean) =>
        AwaitSignal.Create(Boxed<SignalData>.Create(
            SignalExtraModule.RandomExponentialMapC(new Eventive<double>(new DynamicsInvoker(mean)))));

    /// <summary>
    /// Applies GetElement once per index from position start onward, each step indexing into the
    /// result of the previous one. When start equals the array length the signal comes back
    /// unchanged.
    /// </summary>
    internal static AwaitSignal Chain(int[] indices, int start, AwaitSignal signal)
    {
        // The loop tests with != rather than <, so a start greater than indices.Length never meets
        // the exit condition and keeps indexing past the end of the array.
        for (int i = start; i != indices.Length; i++)
        {
            signal = AwaitSignal.Create(ArrayOps.GetElement(signal.Signal, indices[i]));
        }
        return signal;
    }

    /// <summary>
    /// Adapts a Dynamics value to an F# function of Point, so it can serve as the mean source for
    /// RandomExponentialMapC.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsInvoker : FSharpFunc<Point, double>
    {
        public Dynamics<double> Source;

        internal DynamicsInvoker(Dynamics<double> source)
        {
            Source = source;
        }

        /// <summary>
        /// The mean is evaluated at the point where each delay is drawn, so a mean that changes
        /// over time affects later delays.
        /// </summary>
        public override double Invoke(Point point) => Source.Invoke.Invoke(point);
    }
}
