using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;
using Xunit;
using MapTransact = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
using MapArrival = Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace RenreNex.Tests
{
    /// <summary>The blocks (Simulation.Qualeto.Blocks) and the result arrays (Simulation.Qualeto.Results), in runs of the simulation library.</summary>
    public class SimulationQualetoTests
    {
        private static readonly Specs Specs = new Specs(0.0, 10.0, 0.5, Method.Euler, GeneratorType.SimpleGenerator);

        /// <summary>What came out of the blocks: each transact with the time it came.</summary>
        private sealed class Output
        {
            public readonly List<Tuple<double, MapTransact>> Items = new List<Tuple<double, MapTransact>>();
        }

        /// <summary>
        /// A model of one transact {k = 1}, made at time 1, that goes through the block; a reference
        /// x is written 5 at time 2, and the signal of its changes carries {x = value}.
        /// </summary>
        private static Output RunModel(Func<Signal<MapArrival>, Block<MapTransact, MapTransact>> block, double timeout = double.NaN)
        {
            Output output = new Output();
            SimulationModule.Run(Specs, new Simulation<Unit>(FuncConvert.FromFunc<Run, Unit>(run =>
            {
                Ref<double> x = RefModule.Create(0.0).Invoke.Invoke(run);
                Signal<MapArrival> signal = SignalModule.MapC(
                    FuncConvert.FromFunc<MapArrival, Eventive<MapArrival>>(arrival => EventiveModule.Map(
                        FuncConvert.FromFunc<double, MapArrival>(v => new MapArrival(MapModule.OfList(ListModule.OfArray(new[] { Tuple.Create("x", (object)v), Tuple.Create("k", (object)7) })), arrival.Time, arrival.Delay)),
                        RefModule.Read(x))),
                    RefExtraModule.ChangedMap(x));
                Block<MapTransact, MapTransact> tagged = BlockModule.Compose(
                    BlockModule.ArrDelegateTimePoint<MapTransact, MapTransact>((t, time, p) => TransactModule.MapDelegate<FSharpMap<string, object>, FSharpMap<string, object>>(m => m.Add("k", 1), t)),
                    block(signal));
                Block<MapTransact, MapTransact> timed = double.IsNaN(timeout) ? tagged : Simulation.Qualeto.Blocks.Blocks.Timeout(timeout, tagged, BlockModule.Never<MapTransact, MapTransact>());
                Block<MapTransact, Unit> sink = new Block<MapTransact, Unit>(FuncConvert.FromFunc<Tuple<MapTransact, ProcId, ContParams<Unit>, Point>, Unit>(args =>
                {
                    output.Items.Add(Tuple.Create(args.Item4.Time, args.Item1));
                    return FSharpFunc<Unit, Point>.InvokeFast(args.Item3.Cont, null, args.Item4);
                }));
                GeneratorBlock<MapTransact> generator = GeneratorBlockModule.ByStream0(StreamModule.Take(1, StreamExtraModule.RandomUniformMap(1.0, 1.0)));
                EventiveModule.RunInStartTime(ProcModule.Run(GeneratorBlockModule.Run(BlockModule.Compose(timed, sink), generator))).Invoke.Invoke(run);
                EventiveModule.RunInStartTime(ProcModule.Run(ProcWorkflow.proc.Combine(ProcModule.Hold(2.0), Proc<Unit>.From(RefModule.Write(5.0, x))))).Invoke.Invoke(run);
                return null;
            })));
            return output;
        }

        /// <summary>
        /// AwaitMapAssign: the transact waits for the arrival, then goes on at its time with the
        /// arrival's values added under "prefix.key", a key of the same name replaced.
        /// </summary>
        [Fact]
        public void AwaitMapAssignAddsTheArrivalValuesUnderThePrefixAtTheArrivalTime()
        {
            Output output = RunModel(signal => BlockExtraModule.AwaitMapAssign("a", signal));

            Tuple<double, MapTransact> item = Assert.Single(output.Items);
            Assert.Equal(2.0, item.Item1);
            Assert.Equal(1, item.Item2.Value["k"]);
            Assert.Equal(5.0, item.Item2.Value["a.x"]);
            Assert.Equal(7, item.Item2.Value["a.k"]);
            Assert.Equal(3, item.Item2.Value.Count);
        }

        /// <summary>AwaitMap: the transact goes on unchanged at the arrival time.</summary>
        [Fact]
        public void AwaitMapPassesTheTransactOnUnchangedAtTheArrivalTime()
        {
            Output output = RunModel(signal => BlockExtraModule.AwaitMap(signal));

            Tuple<double, MapTransact> item = Assert.Single(output.Items);
            Assert.Equal(2.0, item.Item1);
            Assert.Equal(1, Assert.Single(item.Item2.Value).Value);
        }

        /// <summary>
        /// A process cancelled while it waits in AwaitMap (its timeout ends before the arrival)
        /// does not pass the transact on when the arrival comes later.
        /// </summary>
        [Fact]
        public void AwaitMapCancelledWhileWaitingPassesNothingOn()
        {
            Output output = RunModel(signal => BlockExtraModule.AwaitMapAssign("a", signal), timeout: 0.5);

            Assert.Empty(output.Items);
        }

        /// <summary>
        /// Array1: the start index is part of the value; equal elements under another start
        /// index are another array, and arrays sort by start index first.
        /// </summary>
        [Fact]
        public void Array1StartIndexTakesPartInEqualityHashAndOrder()
        {
            Array1<double> a = new Array1<double>(1, new[] { 1.0, 2.0 });
            Array1<double> b = new Array1<double>(1, new[] { 1.0, 2.0 });
            Array1<double> c = new Array1<double>(0, new[] { 1.0, 2.0 });
            Array1<double> d = new Array1<double>(0, new[] { 9.0, 0.0 });

            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.NotEqual(a, c);
            Assert.True(c.CompareTo(a) < 0);
            Assert.True(d.CompareTo(a) < 0);
            Assert.True(d.CompareTo(c) > 0);
            Assert.True(a.CompareTo(null) > 0);
        }
    }
}
