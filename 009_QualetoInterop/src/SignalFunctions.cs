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
    public static Deferred<SignalData> GetSignal(SignalHolder signal) => signal.Value;

    /// Combine the specified signals into one array of the given dimension.
    public static SignalHolder MergeArray(int count, SignalHolder[] signals)
    {
        // An empty input is rejected before combining, so ArrayOps.CombineAll never sees zero
        // elements.
        if (signals.Length == 0)
        {
            throw new DefinitionError("The array has zero length.");
        }
        Deferred<SignalData>[] sources = signals.Select(s => s.Value).ToArray();
        return SignalHolder.Create(ArrayOps.CombineAll(count, sources));
    }

    /// Take the element with the specified index.
    public static SignalHolder Take(SignalHolder signal, int index) =>
        SignalHolder.Create(ArrayOps.GetElement(signal.Value, index));

    /// Get the start indices of the array.
    public static Outcome<int> Peek(SignalHolder signal) =>
        Outcome<int>.Create(ArrayOps.GetStartIndices(signal.Value));

    /// Get the start index of the array in the specified dimension.
    public static Outcome<int> PeekN(SignalHolder signal, int dimension) =>
        Outcome<int>.Create(ArrayOps.GetStartIndexAt(signal.Value, dimension));

    /// Get the end indices of the array.
    public static Outcome<int> Drop(SignalHolder signal) =>
        Outcome<int>.Create(ArrayOps.GetEndIndices(signal.Value));

    /// Get the end index of the array in the specified dimension.
    public static Outcome<int> DropN(SignalHolder signal, int dimension) =>
        Outcome<int>.Create(ArrayOps.GetEndIndexAt(signal.Value, dimension));

    /// Get the lower bounds of the array.
    public static Outcome<int> Last(SignalHolder signal) =>
        Outcome<int>.Create(ArrayOps.GetLowerBounds(signal.Value));

    /// Get the lower bound of the array in the specified dimension.
    public static Outcome<int> LastN(SignalHolder signal, int dimension) =>
        Outcome<int>.Create(ArrayOps.GetLowerBoundAt(signal.Value, dimension));

    /// Get the number of dimensions of the array.
    public static int Count(SignalHolder signal) => ArrayOps.GetCount(signal.Value);

    /// A signal that never fires.
    public static SignalHolder Empty() =>
        SignalHolder.Create(Deferred<SignalData>.Create(SignalModule.Empty<Arrival<FSharpMap<string, object>>>()));

    /// Merge two scalar signals.
    public static SignalHolder Merge(SignalHolder x, SignalHolder y)
    {
        // Both inputs must be scalar signals; GetScalar is applied to each before
        // SignalModule.Merge joins them into one signal.
        SignalData first = ArrayOps.GetScalar(x.Value);
        SignalData second = ArrayOps.GetScalar(y.Value);
        return SignalHolder.Create(Deferred<SignalData>.Create(SignalModule.Merge(first, second)));
    }

    /// A signal fired with exponential delays whose mean is given by the specified dynamics.
    public static SignalHolder FromDynamics(Dynamics<double> mean) =>
        SignalHolder.Create(Deferred<SignalData>.Create(
            (SignalData)SignalExtraModule.RandomExponentialMapC(new Eventive<double>(new DynamicsInvoker(mean)))));

    /// <summary>
    /// Applies GetElement once per index from position start onward, each step indexing into the
    /// result of the previous one. When start equals the array length the signal comes back
    /// unchanged.
    /// </summary>
    internal static SignalHolder Chain(int[] indices, int start, SignalHolder signal)
    {
        // The loop tests with != rather than <, so a start greater than indices.Length never meets
        // the exit condition and keeps indexing past the end of the array.
        for (int i = start; i != indices.Length; i++)
        {
            signal = SignalHolder.Create(ArrayOps.GetElement(signal.Value, indices[i]));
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
