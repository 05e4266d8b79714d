/*
 * Builds simulation blocks that hold a map-valued transact until a signal delivers an arrival,
 * then pass a transact on to the next block. Both public blocks check for cancellation and
 * delegate to a process built by AwaitAndContinue, which awaits the signal and turns the arrival
 * into the output transact. One variant forwards the input unchanged; the other copies the
 * arrival's map entries into it under prefixed keys. Exceptions raised while setting up the wait
 * or producing the output go to the error continuation.
 */
using System;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Simulation.Qualeto;

using DataMap = Microsoft.FSharp.Collections.FSharpMap<string, object>;
using MapTransact = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
using MapArrival = Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace Simulation.Qualeto.Blocks
{
    /// <summary>Provides some functions related to the blocks.</summary>
    [RequireQualifiedAccess]
    public static class BlockExtraModule
    {
        /// <summary>This code is only for internal use.</summary>
        public static Block<MapTransact, MapTransact> AwaitMap(Signal<MapArrival> signal)
        {
            // The block receives the transact, process id, continuations and current point, and
            // runs the await process with the same process id and continuations.
            return new Block<MapTransact, MapTransact>(
                FSharpFunc<Tuple<MapTransact, ProcId, ContParams<MapTransact>, Point>, Unit>.FromConverter(args =>
                {
                    var c = args.Item3;
                    var point = args.Item4;
                    if (IsCancelled(c, point))
                        return null;
                    return AwaitMapProc(signal, args.Item1).Invoke.Invoke(Tuple.Create(args.Item2, c, point));
                }));
        }

        /// <summary>This code is only for internal use.</summary>
        public static Block<MapTransact, MapTransact> AwaitMapAssign(string prefix, Signal<MapArrival> signal)
        {
            return new Block<MapTransact, MapTransact>(
                FSharpFunc<Tuple<MapTransact, ProcId, ContParams<MapTransact>, Point>, Unit>.FromConverter(args =>
                {
                    var c = args.Item3;
                    var point = args.Item4;
                    if (IsCancelled(c, point))
                        return null;
                    return AwaitMapAssignProc(prefix, signal, args.Item1).Invoke.Invoke(Tuple.Create(args.Item2, c, point));
                }));
        }

        internal static Proc<MapTransact> AwaitMapProc(Signal<MapArrival> signal, MapTransact input)
        {
            // The arrival's data is ignored; the same input transact is passed on once the signal
            // fires.
            return AwaitAndContinue(signal, arrival => input);
        }

        internal static Proc<MapTransact> AwaitMapAssignProc(string prefix, Signal<MapArrival> signal, MapTransact input)
        {
            return AwaitAndContinue(signal, arrival =>
            {
                // Map.Add replaces an existing key, so an arrival key "x" with prefix "p"
                // overwrites any "p.x" already in the transact.
                var folder = FuncConvert.FromFunc<DataMap, string, object, DataMap>(
                    (state, key, v) => state.Add(string.Concat(prefix, ".", key), v));
                // Starts from the input's map and adds every arrival entry, e.g. input {"a":1}
                // plus arrival {"x":2} with prefix "p" gives {"a":1,"p.x":2}.
                var data = MapModule.Fold<string, object, DataMap>(folder, input.Value, arrival.Value);
                // Keeps the input's transact id so the output is the same transact with extended
                // data.
                return new MapTransact(input.TransactId, data);
            });
        }

        private static Proc<MapTransact> AwaitAndContinue(Signal<MapArrival> signal, Func<MapArrival, MapTransact> next)
        {
            return new Proc<MapTransact>(
                FSharpFunc<Tuple<ProcId, ContParams<MapTransact>, Point>, Unit>.FromConverter(args =>
                {
                    var pid = args.Item1;
                    var c = args.Item2;
                    var point = args.Item3;
                    if (IsCancelled(c, point))
                        return null;

                    Proc<MapArrival> m;
                    try
                    {
                        m = ProcModule.Await<MapArrival>(signal);
                    }
                    catch (Exception e)
                    {
                        // A failure while building the await process is reported through the error
                        // continuation at the current point instead of propagating.
                        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(c.Aux.ECont, e, point);
                    }

                    var cont = FuncConvert.FromFunc<MapArrival, Point, Unit>((arrival, p) =>
                    {
                        MapTransact output;
                        try
                        {
                            output = next(arrival);
                        }
                        catch (Exception e)
                        {
                            return FSharpFunc<Exception, Point>.InvokeFast<Unit>(c.Aux.ECont, e, p);
                        }
                        // Cancellation is checked again at the arrival time p, because it may have
                        // been activated while waiting.
                        if (IsCancelled(c, p))
                            return null;
                        return FSharpFunc<MapTransact, Point>.InvokeFast<Unit>(c.Cont, output, p);
                    });

                    // The await shares the caller's auxiliary parameters, so cancellation and
                    // errors during the wait reach the same handlers.
                    var arrivalParams = new ContParams<MapArrival>(cont, c.Aux);
                    return m.Invoke.Invoke(Tuple.Create(pid, arrivalParams, point));
                }));
        }

        /// <summary>
        /// Returns true after handling cancellation: the flag is cleared first so it is handled
        /// once, then the cancel continuation runs.
        /// </summary>
        private static bool IsCancelled<T>(ContParams<T> c, Point point)
        {
            if (!c.Aux.Id.CancellationActivated)
                return false;
            c.Aux.Id.DeactivateCancellation();
            FSharpFunc<Unit, Point>.InvokeFast<Unit>(c.Aux.CCont, null, point);
            return true;
        }
    }
}
