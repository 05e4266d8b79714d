using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using StreamData = Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;

namespace QualetoInterop;

/// Functions over arrays of streams that deliver named records.
[RequireQualifiedAccess]
[CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
[CompilationMapping(SourceConstructFlags.Module)]
public static class StreamFunctions
{
    /// Get the underlying array of streams.
    public static Boxed<StreamData> GetStream(Matrix stream) => stream.Stream;

    /// Combine the specified streams into one array of the given dimension.
    public static Matrix MergeArray(int count, Matrix[] streams)
    {
        if (streams.Length == 0)
        {
            throw new DefinitionError("The array has zero length.");
        }
        Boxed<StreamData>[] sources = streams.Select(s => s.Stream).ToArray();
        return Matrix.Create(ArrayOps.CombineAll(count, sources));
    }

    /// Take the element with the specified index.
    public static Matrix Take(Matrix stream, int index) =>
        Matrix.Create(ArrayOps.GetElement(stream.Stream, index));

    /// Get the start indices of the array.
    public static Cell<int> Peek(Matrix stream) =>
        Cell<int>.Create(ArrayOps.GetStartIndices(stream.Stream));

    /// Get the start index of the array in the specified dimension.
    public static Cell<int> PeekN(Matrix stream, int dimension) =>
        Cell<int>.Create(ArrayOps.GetStartIndexAt(stream.Stream, dimension));

    /// Get the end indices of the array.
    public static Cell<int> Drop(Matrix stream) =>
        Cell<int>.Create(ArrayOps.GetEndIndices(stream.Stream));

    /// Get the end index of the array in the specified dimension.
    public static Cell<int> DropN(Matrix stream, int dimension) =>
        Cell<int>.Create(ArrayOps.GetEndIndexAt(stream.Stream, dimension));

    /// Get the lower bounds of the array.
    public static Cell<int> Last(Matrix stream) =>
        Cell<int>.Create(ArrayOps.GetLowerBounds(stream.Stream));

    /// Get the lower bound of the array in the specified dimension.
    public static Cell<int> LastN(Matrix stream, int dimension) =>
        Cell<int>.Create(ArrayOps.GetLowerBoundAt(stream.Stream, dimension));

    /// Get the number of dimensions of the array.
    public static int Count(Matrix stream) => ArrayOps.GetCount(stream.Stream);

    /// A stream that never delivers anything.
    public static Matrix Empty() =>
        Matrix.Create(Boxed<StreamData>.Create(StreamModule.Empty<Arrival<FSharpMap<string, object>>>()));

    /// Limit the scalar stream to the number of items read from the specified parameter.
    public static Matrix TakeFirst(Matrix stream, Parameter<int> limit)
    {
        // The input must be a scalar stream; GetScalar is applied before the limit is set up.
        StreamData source = ArrayOps.GetScalar(stream.Stream);
        // StreamWorkflow.stream.Delay wraps the construction, so the parameter is read only when
        // the stream starts, not when TakeFirst is called. A model whose parameter changes between
        // runs therefore gets the count of the run in progress.
        StreamData limited = StreamWorkflow.stream.Delay<Arrival<FSharpMap<string, object>>>(new DelayedStream(limit, source));
        return Matrix.Create(Boxed<StreamData>.Create(limited));
    }

    /// A stream with uniformly distributed delays.
    public static Matrix RandomUniform(double min, double max) =>
        Matrix.Create(Boxed<StreamData>.Create(StreamExtraModule.RandomUniformMap(min, max)));

    /// A stream with uniformly distributed integer delays.
    public static Matrix RandomUniformInt(int min, int max) =>
        Matrix.Create(Boxed<StreamData>.Create(StreamExtraModule.RandomUniformIntMap(min, max)));

    /// A stream with triangularly distributed delays.
    public static Matrix RandomTriangular(double min, double median, double max) =>
        Matrix.Create(Boxed<StreamData>.Create(StreamExtraModule.RandomTriangularMap(min, median, max)));

    /// A stream with normally distributed delays.
    public static Matrix RandomNormal(double mean, double deviation) =>
        Matrix.Create(Boxed<StreamData>.Create(StreamExtraModule.RandomNormalMap(mean, deviation)));

    /// A stream with exponentially distributed delays.
    public static Matrix RandomExponential(double mean) =>
        Matrix.Create(Boxed<StreamData>.Create(StreamExtraModule.RandomExponentialMap(mean)));

    /// A stream with Erlang distributed delays.
    public static Matrix RandomErlang(double scale, int shape) =>
        Matrix.Create(Boxed<StreamData>.Create(StreamExtraModule.RandomErlangMap(scale, shape)));

    /// A stream with Poisson distributed delays.
    public static Matrix RandomPoisson(double mean) =>
        Matrix.Create(Boxed<StreamData>.Create(StreamExtraModule.RandomPoissonMap(mean)));

    /// A stream with binomially distributed delays.
    public static Matrix RandomBinomial(double probability, int trials) =>
        Matrix.Create(Boxed<StreamData>.Create(StreamExtraModule.RandomBinomialMap(probability, trials)));

    /// <summary>
    /// Applies GetElement once per index from position start onward, each step indexing into the
    /// previous result. When start equals the array length the stream comes back unchanged.
    /// </summary>
    internal static Matrix Chain(int[] indices, int start, Matrix stream)
    {
        // The loop tests with != rather than <, so a start greater than indices.Length never meets
        // the exit condition and keeps indexing past the end of the array.
        for (int i = start; i != indices.Length; i++)
        {
            stream = Matrix.Create(ArrayOps.GetElement(stream.Stream, indices[i]));
        }
        return stream;
    }

    /// <summary>
    /// A process body that reads the count parameter for the current run and passes it to the
    /// continuation.
    /// </summary>
    [Serializable]
    internal sealed class ParameterProcess : FSharpFunc<Tuple<ProcId, ContParams<int>, Point>, Unit>
    {
        public Parameter<int> ProcessCount;

        internal ParameterProcess(Parameter<int> processCount)
        {
            ProcessCount = processCount;
        }

        public override Unit Invoke(Tuple<ProcId, ContParams<int>, Point> args)
        {
            ContParams<int> cont = args.Item2;
            Point point = args.Item3;
            // When cancellation was requested before the read, the flag is cleared and control
            // moves to the cancel continuation, so no count is produced.
            if (cont.Aux.Id.CancellationActivated)
            {
                cont.Aux.Id.DeactivateCancellation();
                return FSharpFunc<Unit, Point>.InvokeFast<Unit>(cont.Aux.CCont, null, point);
            }
            Run run = point.Run;
            int value = 0;
            Exception error = null;
            // The parameter is read inside try so that its failure reaches the error continuation
            // instead of propagating through the simulation.
            try
            {
                value = ProcessCount.Invoke.Invoke(run);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            // Exactly one continuation is called: the normal one with the count, or the error one
            // with the caught exception.
            if (error == null)
            {
                return FSharpFunc<int, Point>.InvokeFast<Unit>(cont.Cont, value, point);
            }
            return FSharpFunc<Exception, Point>.InvokeFast<Unit>(cont.Aux.ECont, error, point);
        }
    }

    /// <summary>
    /// Maps the count read from the parameter to the first count items of the inner stream.
    /// </summary>
    [Serializable]
    internal sealed class TakeStream : FSharpFunc<int, StreamData>
    {
        public StreamData InnerStream;

        internal TakeStream(StreamData innerStream)
        {
            InnerStream = innerStream;
        }

        public override StreamData Invoke(int count) =>
            StreamModule.Take<Arrival<FSharpMap<string, object>>>(count, InnerStream);
    }

    /// <summary>
    /// The deferred body of TakeFirst. It binds the parameter-reading process to TakeStream, so the
    /// inner stream is limited to the count read from the parameter at run time.
    /// </summary>
    [Serializable]
    internal sealed class DelayedStream : FSharpFunc<Unit, StreamData>
    {
        public Parameter<int> Limit;
        public StreamData Tail;

        internal DelayedStream(Parameter<int> limit, StreamData tail)
        {
            Limit = limit;
            Tail = tail;
        }

        public override StreamData Invoke(Unit unit) =>
            StreamWorkflow.stream.Bind<int, Arrival<FSharpMap<string, object>>>(
                new Proc<int>(new ParameterProcess(Limit)), new TakeStream(Tail));
    }
}
