using System;
using Microsoft.FSharp.Core;
using QualetoInterop;
using Simulation.Qualeto;
using Xunit;

namespace RenreNex.Tests
{
    /// <summary>QualetoInterop's runtime functions, through their own entry points, in runs of the simulation library.</summary>
    public class QualetoInteropTests
    {
        private static readonly Specs Specs = new Specs(0.0, 10.0, 0.5, Method.Euler, GeneratorType.SimpleGenerator);

        private static NumericValue Whole(int x) => NumericValue.Wrap(Cell<int>.Create(Boxed<int>.Create(x)));

        private static NumericValue Number(double x) => NumericValue.Wrap(Cell<double>.Create(Boxed<double>.Create(x)));

        /// <summary>
        /// The value that the model (built in the run) has at each of the times, read by processes
        /// that wait until then.
        /// </summary>
        private static double[] ValuesAt(Specs specs, Func<Run, NumericValue> model, params double[] times)
        {
            double[] values = new double[times.Length];
            SimulationModule.Run(specs, new Simulation<Unit>(FuncConvert.FromFunc<Run, Unit>(run =>
            {
                Dynamics<double> value = Arithmetic.NumericToDynamics(model(run));
                for (int i = 0; i < times.Length; i++)
                {
                    int k = i;
                    Proc<Unit> read = Proc<Unit>.From(new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
                    {
                        values[k] = value.Invoke.Invoke(p);
                        return null;
                    })));
                    EventiveModule.RunInStartTime(ProcModule.Run(ProcWorkflow.proc.Combine(ProcModule.Hold(times[k]), read))).Invoke.Invoke(run);
                }
                return null;
            })));
            return values;
        }

        /// <summary>Starts the generator action in the run, as the model's do-action does.</summary>
        private static void Start(NumericValue generatorAction, Run run)
        {
            HoldingTimeExpr action = ((NumericValue.ProcessorValue)Arithmetic.DoAction(generatorAction)).Item;
            Mapper.TryGetActionNode(action).Value.Invoke.Invoke(run);
        }

        /// <summary>
        /// Whole times whole stays whole; a real operand promotes the other; a division is always
        /// real; a time-varying operand is lifted, so the product follows it.
        /// </summary>
        [Fact]
        public void ArithmeticKeepsWholeNumbersWholePromotesRealsAndLiftsOverTime()
        {
            NumericValue product = Arithmetic.Multiply(Whole(3), Whole(4));
            NumericValue mixed = Arithmetic.Multiply(Whole(3), Number(2.5));
            NumericValue quotient = Arithmetic.Divide(Whole(7), Whole(2));
            Assert.IsType<NumericValue.IntValue>(product);
            Assert.IsType<NumericValue.DoubleValue>(mixed);
            Assert.IsType<NumericValue.DoubleValue>(quotient);

            Assert.Equal(new[] { 12.0 }, ValuesAt(Specs, run => product, 0.0));
            Assert.Equal(new[] { 7.5 }, ValuesAt(Specs, run => mixed, 0.0));
            Assert.Equal(new[] { 3.5 }, ValuesAt(Specs, run => quotient, 0.0));
            Assert.Equal(new[] { 2.0, 8.0 }, ValuesAt(Specs, run => Arithmetic.Multiply(Arithmetic.Time, Whole(2)), 1.0, 4.0));
        }

        /// <summary>
        /// A value of the wrong kind is refused while the model is defined, with the error of the
        /// language, not a cast failure.
        /// </summary>
        [Fact]
        public void ArithmeticRefusesValuesOfTheWrongKind()
        {
            NumericValue text = NumericValue.Wrap(Cell<string>.Create(Boxed<string>.Create("a")));

            Assert.Throws<DefinitionError>(() => Arithmetic.Multiply(text, Whole(2)));
            Assert.Throws<NumericException>(() => Arithmetic.ComposeBlock(Whole(1), Whole(2)));
            Assert.Throws<NumericException>(() => Arithmetic.CreateReferenceComputation(text));
        }

        /// <summary>
        /// A stepwise table holds the value of the last point not after the argument, not the
        /// interpolated one; a table is applied to one argument only.
        /// </summary>
        [Fact]
        public void StepwiseTablesStepAndTablesTakeOneArgument()
        {
            NumericValue table = Arithmetic.Table(TableModule.FromXY(new[] { 0.0, 10.0, 20.0 }, new[] { 0.0, 100.0, 40.0 }));
            NumericValue stepwise = Arithmetic.StepwiseTable(table);

            Assert.Equal(new[] { 100.0 }, ValuesAt(Specs, run => Arithmetic.Apply(stepwise, new[] { Number(15.0) }), 0.0));
            Assert.Throws<DefinitionError>(() => Arithmetic.Apply(table, new[] { Number(1.0), Number(2.0) }));
        }

        /// <summary>A range from 3 to 7 has both bounds in it: five indices, from 3 to 7.</summary>
        [Fact]
        public void RangesCountBothBounds()
        {
            Expression range = ExpressionFactory.FromRange(ExpressionFactory.FromInt(3), ExpressionFactory.FromInt(7));
            NumericValue value = ((Expression.KnownValue)range).Value;

            Assert.Equal(new[] { 5.0 }, ValuesAt(Specs, run => Arithmetic.Length(value), 0.0));
            Assert.Equal(new[] { 3.0 }, ValuesAt(Specs, run => Arithmetic.Low(value), 0.0));
            Assert.Equal(new[] { 7.0 }, ValuesAt(Specs, run => Arithmetic.High(value), 0.0));
            Assert.Equal(Expression.Empty, ExpressionFactory.FromRange(ExpressionFactory.FromInt(3), Expression.Empty));
        }

        /// <summary>
        /// Three transacts come at 1, 2 and 3, queue, seize the facility for 2, leave the queue
        /// and release it; the model gives what the readout makes of the queue and the facility.
        /// </summary>
        private static double QueueModelAt(double time, Func<Run, NumericValue, NumericValue, NumericValue> readout) =>
            ValuesAt(Specs, run =>
            {
                NumericValue queue = Arithmetic.CreateQueue().Invoke.Invoke(run);
                NumericValue facility = Arithmetic.CreateFacility().Invoke.Invoke(run);
                NumericValue chain = Arithmetic.ComposeBlock(Arithmetic.QueueBlock(queue, Whole(1)),
                    Arithmetic.ComposeBlock(Arithmetic.SeizeBlock(facility),
                    Arithmetic.ComposeBlock(Arithmetic.DepartBlock(queue, Whole(1)),
                    Arithmetic.ComposeBlock(Arithmetic.AdvanceBlock(Number(2.0)),
                    Arithmetic.ComposeBlock(Arithmetic.ReleaseBlock(facility), Arithmetic.TerminateBlock())))));
                NumericValue arrivals = Arithmetic.TakeStream(Arithmetic.RandomStream(Number(1.0), Number(1.0)), Whole(3));
                Start(Arithmetic.RunGeneratorBlock(Arithmetic.GeneratorBlockByStream(arrivals), chain), run);
                return readout(run, queue, facility);
            }, time)[0];

        /// <summary>
        /// At 4 one transact waits in the queue and the facility is taken (its count of free
        /// places is 0); at the end both are free.
        /// </summary>
        [Fact]
        public void TransactsQueueForAFacilityAndWaitTheirTurn()
        {
            Assert.Equal(1.0, QueueModelAt(4.0, (run, queue, facility) => Arithmetic.QueueContentDynamicsExpression(queue).Invoke.Invoke(run)));
            Assert.Equal(0.0, QueueModelAt(10.0, (run, queue, facility) => Arithmetic.QueueContentDynamicsExpression(queue).Invoke.Invoke(run)));
            Assert.Equal(0.0, QueueModelAt(4.0, (run, queue, facility) => Arithmetic.FacilityCountDynamicsExpression(facility).Invoke.Invoke(run)));
            Assert.Equal(1.0, QueueModelAt(10.0, (run, queue, facility) => Arithmetic.FacilityCountDynamicsExpression(facility).Invoke.Invoke(run)));
        }

        /// <summary>
        /// An owner seizes the facility at 1 for 5; a transact preempts it at 2 for 1 and returns
        /// it: the preempter is done at 3, while the owner still holds the facility (the model
        /// gives ten times the owners done plus the preempters done).
        /// </summary>
        [Fact]
        public void APreempterTakesTheFacilityFromItsOwner()
        {
            NumericValue no = NumericValue.Wrap(Cell<bool>.Create(Boxed<bool>.Create(false)));
            double[] done = ValuesAt(Specs, run =>
            {
                NumericValue facility = Arithmetic.CreateFacility().Invoke.Invoke(run);
                NumericValue owners = Arithmetic.CreateTransactCounter().Invoke.Invoke(run);
                NumericValue preempters = Arithmetic.CreateTransactCounter().Invoke.Invoke(run);
                NumericValue owner = Arithmetic.ComposeBlock(Arithmetic.SeizeBlock(facility),
                    Arithmetic.ComposeBlock(Arithmetic.AdvanceBlock(Number(5.0)),
                    Arithmetic.ComposeBlock(Arithmetic.ReleaseBlock(facility),
                    Arithmetic.ComposeBlock(Arithmetic.CountBlock(owners), Arithmetic.TerminateBlock()))));
                NumericValue preempter = Arithmetic.ComposeBlock(Arithmetic.AdvanceBlock(Number(1.0)),
                    Arithmetic.ComposeBlock(Arithmetic.PreemptBlock(facility, no, no),
                    Arithmetic.ComposeBlock(Arithmetic.AdvanceBlock(Number(1.0)),
                    Arithmetic.ComposeBlock(Arithmetic.ReturnBlock(facility),
                    Arithmetic.ComposeBlock(Arithmetic.CountBlock(preempters), Arithmetic.TerminateBlock())))));
                NumericValue arrival = Arithmetic.TakeStream(Arithmetic.RandomStream(Number(1.0), Number(1.0)), Whole(1));
                Start(Arithmetic.RunGeneratorBlock(Arithmetic.GeneratorBlockByStream(arrival), owner), run);
                Start(Arithmetic.RunGeneratorBlock(Arithmetic.GeneratorBlockByStream(arrival), preempter), run);
                return Arithmetic.Add(Arithmetic.Multiply(Whole(10), Arithmetic.TransactCounterCountDynamicsExpression(owners).Invoke.Invoke(run)),
                    Arithmetic.TransactCounterCountDynamicsExpression(preempters).Invoke.Invoke(run));
            }, 3.5);

            Assert.Equal(new[] { 1.0 }, done);
        }

        /// <summary>
        /// Three transacts write the time into a reference at 1, 2 and 3; the signal of its changes
        /// makes a transact at each, and a counter counts them.
        /// </summary>
        [Fact]
        public void TheSignalOfAReferenceMakesATransactAtEachChange()
        {
            NumericValue reference = null;
            double[] counted = ValuesAt(Specs, run =>
            {
                reference = Arithmetic.CreateReferenceComputation(Number(0.0)).Invoke.Invoke(run);
                NumericValue counter = Arithmetic.CreateTransactCounter().Invoke.Invoke(run);
                NumericValue writer = Arithmetic.ComposeBlock(Arithmetic.AssignmentReferenceComputationBlock(reference, Arithmetic.Time), Arithmetic.TerminateBlock());
                NumericValue arrivals = Arithmetic.TakeStream(Arithmetic.RandomStream(Number(1.0), Number(1.0)), Whole(3));
                Start(Arithmetic.RunGeneratorBlock(Arithmetic.GeneratorBlockByStream(arrivals), writer), run);
                Expression changed = ExpressionFactory.ReferenceComputationChangedBlockExpression(Expression.NewKnownValue(reference));
                NumericValue counting = Arithmetic.ComposeBlock(Arithmetic.CountBlock(counter), Arithmetic.TerminateBlock());
                Start(Arithmetic.RunGeneratorBlock(Arithmetic.GeneratorBlockBySignal(((Expression.KnownValue)changed).Value), counting), run);
                return Arithmetic.TransactCounterCountDynamicsExpression(counter).Invoke.Invoke(run);
            }, 1.5, 10.0);

            Assert.Equal(new[] { 1.0, 3.0 }, counted);
        }

        /// <summary>
        /// The stock y' = -y, y(0) = 1, integrated through QualetoInterop (Arithmetic.Integ, ArrayOps.IntegrateDynamics):
        /// it starts at 1 and follows e^-t.
        /// </summary>
        [Fact]
        public void AStockIntegratesItsFlow()
        {
            NumericValue stock = null;
            Simulation<NumericValue> outflow = new Simulation<NumericValue>(FuncConvert.FromFunc<Run, NumericValue>(run => Arithmetic.Negate(stock)));
            stock = Arithmetic.Integ(outflow, Number(1.0));

            double[] values = ValuesAt(Specs, run => stock, 0.0, 5.0);

            Assert.Equal(1.0, values[0], 12);
            Assert.InRange(values[1] - Math.Exp(-5.0), -1e-2, 1e-2);
        }
    }
}
