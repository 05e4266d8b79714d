/*
 * Closure objects let C# build and call F# function values that chain simulation processes and
 * branch on a condition at event time. On the process side, CancelAwareProcRunner runs a numeric
 * process. RunBlockClosure turns its result into a block run by BlockModule.Run, and
 * ProcContinuation, DelayedValueProc and ResumeWithValue pass the block's double on to the
 * caller's success continuation. Each of these process steps first checks the cancellation flag on
 * the shared ContParams aux id. If it is set, the step clears it and calls the cancel continuation
 * instead. On the event side, the factories turn one transaction or a pair of transactions into an
 * Eventive<double>, which at a given point evaluates the condition and then runs only the chosen
 * branch's simulation with that point's run.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
  public static partial class Arithmetic
  {
    [Serializable]
    internal sealed class RunBlockClosure : OptimizedClosures.FSharpFunc<NumericValue, Point, Unit>
    {
      /// <summary>
      /// Transaction passed as the first argument to BlockModule.Run; the same one is used on every
      /// invocation of this continuation.
      /// </summary>
      public Transact<FSharpMap<string, object>> Block;
      /// <summary>
      /// Process id and parameters of the outer double process. The block's final double goes to
      /// Parameters.Cont, while errors and cancellation go through Parameters.Aux.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public ProcId ProcessId;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public ContParams<double> Parameters;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal RunBlockClosure(Transact<FSharpMap<string, object>> block, ProcId processId, ContParams<double> parameters)
      {
        this.Block = block;
        this.ProcessId = processId;
        this.Parameters = parameters;
      }
      /// <summary>
      /// Receives value and point as two arguments through the OptimizedClosures base, so F#
      /// callers can use InvokeFast without building a partial application first.
      /// </summary>
      public override Unit Invoke(NumericValue value, Point point)
      {
        // proc and error are declared outside the try so the process can start after it. Only
        // building the process is guarded, so an exception thrown while the started process runs
        // is not routed to ECont by this method.
        Proc<double> proc = default(Proc<double>);
        Exception error = default(Exception);
        try
        {
          // Conversion chain: the NumericValue becomes a double, and the double becomes a boxed
          // block that GetScalar unwraps on the next line before it is run.
          Boxed<Block<Transact<FSharpMap<string, object>>, double>> block = global::QualetoInterop.ClosureFactory.ToBlock<double>(global::QualetoInterop.Arithmetic.ToDoubleValue(value));
          Proc<double> run = BlockModule.Run<Transact<FSharpMap<string, object>>, double>(this.Block, global::QualetoInterop.ArrayOps.GetScalar<Block<Transact<FSharpMap<string, object>>, double>>(block));
          // Wrapping the block's process in ProcContinuation adds a cancellation check before it
          // starts and one more before its value is delivered.
          proc = new Proc<double>(new global::QualetoInterop.Arithmetic.ProcContinuation(run));
        }
        catch (Exception caught)
        {
          // Non-Exception objects thrown from other languages arrive wrapped in
          // RuntimeWrappedException, so the inner object is taken out before it reaches the error
          // continuation.
          object wrapped = (caught is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)(object)caught).WrappedException : caught;
          error = (Exception)wrapped;
        }
        if (error == null)
        {
          // Runs the block's process under the outer id and parameters, so its double reaches the
          // caller that started CancelAwareProcRunner.
          return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<double>, Point>(this.ProcessId, this.Parameters, point));
        }
        // Building failed: the error and the current point go to the error continuation, and no
        // process starts.
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Parameters.Aux.ECont, error, point);
      }
    }
    /// <summary>
    /// Body of a Proc&lt;double&gt; that first runs a Proc&lt;NumericValue&gt; and then feeds that
    /// process's result into the block through RunBlockClosure.
    /// </summary>
    [Serializable]
    internal sealed class CancelAwareProcRunner : FSharpFunc<Tuple<ProcId, ContParams<double>, Point>, Unit>
    {
      /// <summary>
      /// Transaction handed to RunBlockClosure for each run; Process is the numeric process whose
      /// value feeds the block.
      /// </summary>
      public Transact<FSharpMap<string, object>> Block;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Proc<NumericValue> Process;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal CancelAwareProcRunner(Transact<FSharpMap<string, object>> block, Proc<NumericValue> process)
      {
        this.Block = block;
        this.Process = process;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<double>, Point> args)
      {
        ProcId processId = args.Item1;
        ContParams<double> parameters = args.Item2;
        Point point = args.Item3;
        // Cancellation is checked before anything runs. If it is pending, the flag is cleared, the
        // cancel continuation gets a unit (null) argument, and the inner process never starts.
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
        }
        // The continuation captures this call's process id and parameters, so the block's result
        // resumes this caller and not the inner process.
        FSharpFunc<NumericValue, FSharpFunc<Point, Unit>> continuation = new global::QualetoInterop.Arithmetic.RunBlockClosure(this.Block, processId, parameters);
        // Reusing Aux means the inner process shares the outer one's error continuation, cancel
        // continuation and cancellation id; only the success continuation changes.
        ContParams<NumericValue> contParams = new ContParams<NumericValue>(continuation, parameters.Aux);
        return this.Process.Invoke.Invoke(new Tuple<ProcId, ContParams<NumericValue>, Point>(processId, contParams, point));
      }
    }
    /// <summary>
    /// Process body that hands one stored double to the success continuation unless cancellation is
    /// pending. DelayedValueProc uses it so a value passes one more cancellation check before it
    /// reaches the caller.
    /// </summary>
    [Serializable]
    internal sealed class ResumeWithValue : FSharpFunc<Tuple<ProcId, ContParams<double>, Point>, Unit>
    {
      public double Value;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ResumeWithValue(double value)
      {
        this.Value = value;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<double>, Point> args)
      {
        ContParams<double> parameters = args.Item2;
        Point point = args.Item3;
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
        }
        // Example: with Value 2.5 and no cancellation pending, Cont is called with 2.5 and the
        // current point.
        return FSharpFunc<double, Point>.InvokeFast<Unit>(parameters.Cont, this.Value, point);
      }
    }
    /// <summary>
    /// Success continuation installed by ProcContinuation. When the wrapped process yields a
    /// double, it wraps that double in a ResumeWithValue process and runs it under the outer
    /// process id and parameters.
    /// </summary>
    [Serializable]
    internal sealed class DelayedValueProc : OptimizedClosures.FSharpFunc<double, Point, Unit>
    {
      /// <summary>
      /// Id and parameters of the caller that ProcContinuation was running for; the delivered
      /// double ends up at Parameters.Cont.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public ProcId ProcessId;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public ContParams<double> Parameters;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal DelayedValueProc(ProcId processId, ContParams<double> parameters)
      {
        this.ProcessId = processId;
        this.Parameters = parameters;
      }
      public override Unit Invoke(double value, Point point)
      {
        // Same guarded-construction pattern as RunBlockClosure: only creating the ResumeWithValue
        // process is inside the try, and running it is not.
        Proc<double> proc = default(Proc<double>);
        Exception error = default(Exception);
        try
        {
          proc = new Proc<double>(new global::QualetoInterop.Arithmetic.ResumeWithValue(value));
        }
        catch (Exception caught)
        {
          object wrapped = (caught is global::System.Runtime.CompilerServices.RuntimeWrappedException) ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)(object)caught).WrappedException : caught;
          error = (Exception)wrapped;
        }
        if (error == null)
        {
          return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<double>, Point>(this.ProcessId, this.Parameters, point));
        }
        return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Parameters.Aux.ECont, error, point);
      }
    }
    /// <summary>
    /// Body of the Proc&lt;double&gt; that RunBlockClosure builds from the block's process. After a
    /// cancellation check, it runs that process with DelayedValueProc as its success continuation.
    /// </summary>
    [Serializable]
    internal sealed class ProcContinuation : FSharpFunc<Tuple<ProcId, ContParams<double>, Point>, Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Proc<double> Process;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ProcContinuation(Proc<double> process)
      {
        this.Process = process;
      }
      public override Unit Invoke(Tuple<ProcId, ContParams<double>, Point> args)
      {
        ProcId processId = args.Item1;
        ContParams<double> parameters = args.Item2;
        Point point = args.Item3;
        // Same cancellation check as the other process bodies: clear the flag, call CCont, and
        // skip the wrapped process.
        if (parameters.Aux.Id.CancellationActivated)
        {
          parameters.Aux.Id.DeactivateCancellation();
          return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
        }
        // Example trace: the wrapped process yields 4.0, DelayedValueProc receives 4.0 and the
        // point, ResumeWithValue rechecks cancellation, and then the caller's Cont receives 4.0.
        FSharpFunc<double, FSharpFunc<Point, Unit>> continuation = new global::QualetoInterop.Arithmetic.DelayedValueProc(processId, parameters);
        ContParams<double> contParams = new ContParams<double>(continuation, parameters.Aux);
        return this.Process.Invoke.Invoke(new Tuple<ProcId, ContParams<double>, Point>(processId, contParams, point));
      }
    }
    /// <summary>
    /// Simulation body that ignores the run it is given and returns the stored value on every call.
    /// </summary>
    [Serializable]
    internal sealed class FixedRunResult : FSharpFunc<Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public NumericValue Result;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal FixedRunResult(NumericValue result)
      {
        this.Result = result;
      }
      public override NumericValue Invoke(Run run)
      {
        return this.Result;
      }
    }
    /// <summary>
    /// Event body for one transaction. On each invocation it asks ConditionFunc for a new condition
    /// event for the transaction and evaluates the branch at the same point.
    /// </summary>
    [Serializable]
    internal sealed class BranchEvaluator : FSharpFunc<Point, double>
    {
      public Simulation<NumericValue> FirstSimulation;
      public Simulation<NumericValue> SecondSimulation;
      /// <summary>
      /// Builds the condition event from a transaction; the result is read at a point by
      /// ConditionalBranch.
      /// </summary>
      public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>> ConditionFunc;
      public Transact<FSharpMap<string, object>> Transaction;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal BranchEvaluator(Simulation<NumericValue> firstSimulation, Simulation<NumericValue> secondSimulation, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>> conditionFunc, Transact<FSharpMap<string, object>> transaction)
      {
        this.FirstSimulation = firstSimulation;
        this.SecondSimulation = secondSimulation;
        this.ConditionFunc = conditionFunc;
        this.Transaction = transaction;
      }
      public override double Invoke(Point point)
      {
        Eventive<double> branch;
        // The condition event is created per invocation rather than once in the constructor, so a
        // ConditionFunc that depends on the transaction's current state is asked again each time.
        Eventive<bool> condition = this.ConditionFunc.Invoke(this.Transaction);
        branch = new Eventive<double>(new global::QualetoInterop.Arithmetic.ConditionalBranch(this.FirstSimulation, this.SecondSimulation, this.Transaction, condition));
        // Evaluating at the same point means the condition and the chosen simulation see the same
        // point.
        return branch.Invoke.Invoke(point);
      }
    }
    /// <summary>
    /// Maps a transaction to an event that evaluates the two-way branch for it. Nothing is
    /// evaluated until the returned event is invoked at a point.
    /// </summary>
    [Serializable]
    internal sealed class BranchEventFactory : FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>>
    {
      public Simulation<NumericValue> FirstSimulation;
      public Simulation<NumericValue> SecondSimulation;
      public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>> ConditionFunc;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal BranchEventFactory(Simulation<NumericValue> firstSimulation, Simulation<NumericValue> secondSimulation, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<bool>> conditionFunc)
      {
        this.FirstSimulation = firstSimulation;
        this.SecondSimulation = secondSimulation;
        this.ConditionFunc = conditionFunc;
      }
      public override Eventive<double> Invoke(Transact<FSharpMap<string, object>> transaction)
      {
        return new Eventive<double>(new global::QualetoInterop.Arithmetic.BranchEvaluator(this.FirstSimulation, this.SecondSimulation, this.ConditionFunc, transaction));
      }
    }
    /// <summary>
    /// Reads the condition at a point, then evaluates only one branch: FirstSimulation when the
    /// condition is true and SecondSimulation when it is false. The other simulation is not run.
    /// </summary>
    [Serializable]
    internal sealed class ConditionalBranch : FSharpFunc<Point, double>
    {
      public Simulation<NumericValue> FirstSimulation;
      public Simulation<NumericValue> SecondSimulation;
      public Transact<FSharpMap<string, object>> Transaction;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<bool> Condition;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal ConditionalBranch(Simulation<NumericValue> firstSimulation, Simulation<NumericValue> secondSimulation, Transact<FSharpMap<string, object>> transaction, Eventive<bool> condition)
      {
        this.FirstSimulation = firstSimulation;
        this.SecondSimulation = secondSimulation;
        this.Transaction = transaction;
        this.Condition = condition;
      }
      public override double Invoke(Point point)
      {
        // Example: if the condition is true at point p, FirstSimulation runs with p.Run, its value
        // becomes a double expression over Transaction, and that expression's event is read at p.
        bool flag = this.Condition.Invoke.Invoke(point);
        Eventive<double> branch;
        if (flag)
        {
          Eventive<NumericValue> source = new Eventive<NumericValue>(new global::QualetoInterop.Arithmetic.SimulationRunner(this.FirstSimulation));
          branch = new Eventive<double>(new global::QualetoInterop.Arithmetic.TrueBranchEvaluator(this.Transaction, source));
        }
        else
        {
          Eventive<NumericValue> source = new Eventive<NumericValue>(new global::QualetoInterop.Arithmetic.SimulationRunnerForBranch(this.SecondSimulation));
          branch = new Eventive<double>(new global::QualetoInterop.Arithmetic.FalseBranchEvaluator(this.Transaction, source));
        }
        return branch.Invoke.Invoke(point);
      }
    }
    /// <summary>
    /// Lifts a simulation into an event by running it with the run of the point; only point.Run
    /// reaches the simulation.
    /// </summary>
    [Serializable]
    internal sealed class SimulationRunner : FSharpFunc<Point, NumericValue>
    {
      public Simulation<NumericValue> Simulation;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal SimulationRunner(Simulation<NumericValue> simulation)
      {
        this.Simulation = simulation;
      }
      public override NumericValue Invoke(Point point)
      {
        return this.Simulation.Invoke.Invoke(point.Run);
      }
    }
    /// <summary>
    /// Turns the chosen simulation's value into an expression over the transaction and reads that
    /// expression at the same point.
    /// </summary>
    [Serializable]
    internal sealed class TrueBranchEvaluator : FSharpFunc<Point, double>
    {
      public Transact<FSharpMap<string, object>> Transaction;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<NumericValue> Source;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal TrueBranchEvaluator(Transact<FSharpMap<string, object>> transaction, Eventive<NumericValue> source)
      {
        this.Transaction = transaction;
        this.Source = source;
      }
      public override double Invoke(Point point)
      {
        NumericValue value = this.Source.Invoke.Invoke(point);
        // ToExpression wraps the converted double as a boxed transaction-to-event function.
        // GetScalar unwraps it on the next line, and it is applied to the captured transaction.
        Boxed<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>>> expression = global::QualetoInterop.ClosureFactory.ToExpression<double>(global::QualetoInterop.Arithmetic.ToDoubleValue(value));
        Eventive<double> result = global::QualetoInterop.ArrayOps.GetScalar<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>>>(expression).Invoke(this.Transaction);
        return result.Invoke.Invoke(point);
      }
    }
    /// <summary>
    /// Behaves like SimulationRunner; ConditionalBranch uses it for the false branch.
    /// </summary>
    [Serializable]
    internal sealed class SimulationRunnerForBranch : FSharpFunc<Point, NumericValue>
    {
      public Simulation<NumericValue> Simulation;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal SimulationRunnerForBranch(Simulation<NumericValue> simulation)
      {
        this.Simulation = simulation;
      }
      public override NumericValue Invoke(Point point)
      {
        return this.Simulation.Invoke.Invoke(point.Run);
      }
    }
    /// <summary>
    /// Same steps as TrueBranchEvaluator, applied to the value of the false-branch simulation.
    /// </summary>
    [Serializable]
    internal sealed class FalseBranchEvaluator : FSharpFunc<Point, double>
    {
      public Transact<FSharpMap<string, object>> Transaction;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<NumericValue> Source;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal FalseBranchEvaluator(Transact<FSharpMap<string, object>> transaction, Eventive<NumericValue> source)
      {
        this.Transaction = transaction;
        this.Source = source;
      }
      public override double Invoke(Point point)
      {
        NumericValue value = this.Source.Invoke.Invoke(point);
        Boxed<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>>> expression = global::QualetoInterop.ClosureFactory.ToExpression<double>(global::QualetoInterop.Arithmetic.ToDoubleValue(value));
        Eventive<double> result = global::QualetoInterop.ArrayOps.GetScalar<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>>>(expression).Invoke(this.Transaction);
        return result.Invoke.Invoke(point);
      }
    }
    /// <summary>
    /// Behaves like FixedRunResult: the run argument is ignored and the captured value is returned
    /// on each call.
    /// </summary>
    [Serializable]
    internal sealed class FixedRunValue : FSharpFunc<Run, NumericValue>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public NumericValue Result;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal FixedRunValue(NumericValue result)
      {
        this.Result = result;
      }
      public override NumericValue Invoke(Run run)
      {
        return this.Result;
      }
    }
    /// <summary>
    /// Counterpart of BranchEvaluator for a pair of transactions. The condition takes both
    /// transactions as one tuple, and the pair is carried into TupleConditionalBranch.
    /// </summary>
    [Serializable]
    internal sealed class TuplePredicateBranch : FSharpFunc<Point, double>
    {
      public Simulation<NumericValue> FirstSimulation;
      public Simulation<NumericValue> SecondSimulation;
      public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> ConditionFunc;
      public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Transactions;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal TuplePredicateBranch(Simulation<NumericValue> firstSimulation, Simulation<NumericValue> secondSimulation, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> conditionFunc, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> transactions)
      {
        this.FirstSimulation = firstSimulation;
        this.SecondSimulation = secondSimulation;
        this.ConditionFunc = conditionFunc;
        this.Transactions = transactions;
      }
      public override double Invoke(Point point)
      {
        Eventive<double> branch;
        // As in BranchEvaluator, the condition event is rebuilt on each invocation from the
        // captured pair.
        Eventive<bool> condition = this.ConditionFunc.Invoke(this.Transactions);
        branch = new Eventive<double>(new global::QualetoInterop.Arithmetic.TupleConditionalBranch(this.FirstSimulation, this.SecondSimulation, this.Transactions, condition));
        return branch.Invoke.Invoke(point);
      }
    }
    /// <summary>
    /// Maps a pair of transactions to a branch event. Evaluation waits until the returned event is
    /// invoked at a point.
    /// </summary>
    [Serializable]
    internal sealed class TupleBranchEventFactory : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<double>>
    {
      public Simulation<NumericValue> FirstSimulation;
      public Simulation<NumericValue> SecondSimulation;
      public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> ConditionFunc;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal TupleBranchEventFactory(Simulation<NumericValue> firstSimulation, Simulation<NumericValue> secondSimulation, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> conditionFunc)
      {
        this.FirstSimulation = firstSimulation;
        this.SecondSimulation = secondSimulation;
        this.ConditionFunc = conditionFunc;
      }
      public override Eventive<double> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> transactions)
      {
        return new Eventive<double>(new global::QualetoInterop.Arithmetic.TuplePredicateBranch(this.FirstSimulation, this.SecondSimulation, this.ConditionFunc, transactions));
      }
    }
    /// <summary>
    /// Same selection as ConditionalBranch, but the true branch builds PointRouteEvaluator and the
    /// false branch builds PointRouteEvaluatorWithInput. Each gets the transaction pair and the
    /// chosen simulation as its input event.
    /// </summary>
    [Serializable]
    internal sealed class TupleConditionalBranch : FSharpFunc<Point, double>
    {
      public Simulation<NumericValue> FirstSimulation;
      public Simulation<NumericValue> SecondSimulation;
      public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Transactions;
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<bool> Condition;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal TupleConditionalBranch(Simulation<NumericValue> firstSimulation, Simulation<NumericValue> secondSimulation, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> transactions, Eventive<bool> condition)
      {
        this.FirstSimulation = firstSimulation;
        this.SecondSimulation = secondSimulation;
        this.Transactions = transactions;
        this.Condition = condition;
      }
      public override double Invoke(Point point)
      {
        // Only the simulation of the chosen side is wrapped and later evaluated; the other one is
        // left untouched for this point.
        bool flag = this.Condition.Invoke.Invoke(point);
        Eventive<double> branch;
        if (flag)
        {
          Eventive<NumericValue> source = new Eventive<NumericValue>(new global::QualetoInterop.Arithmetic.SimulationRunnerForTuple(this.FirstSimulation));
          branch = new Eventive<double>(new global::QualetoInterop.Arithmetic.PointRouteEvaluator(this.Transactions, source));
        }
        else
        {
          Eventive<NumericValue> source = new Eventive<NumericValue>(new global::QualetoInterop.Arithmetic.SimulationRunner2(this.SecondSimulation));
          branch = new Eventive<double>(new global::QualetoInterop.Arithmetic.PointRouteEvaluatorWithInput(this.Transactions, source));
        }
        return branch.Invoke.Invoke(point);
      }
    }
    /// <summary>
    /// Behaves like SimulationRunner; it supplies the true-branch input in the tuple case.
    /// </summary>
    [Serializable]
    internal sealed class SimulationRunnerForTuple : FSharpFunc<Point, NumericValue>
    {
      public Simulation<NumericValue> Simulation;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal SimulationRunnerForTuple(Simulation<NumericValue> simulation)
      {
        this.Simulation = simulation;
      }
      public override NumericValue Invoke(Point point)
      {
        return this.Simulation.Invoke.Invoke(point.Run);
      }
    }
    [Serializable]
    internal sealed partial class PointRouteEvaluator : FSharpFunc<Point, double>
    {
      /// <summary>
      /// Transaction pair passed through unchanged from TupleConditionalBranch.
      /// </summary>
      public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Routes;
      /// <summary>
      /// Event that yields the true-branch simulation's value for the point's run.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Eventive<NumericValue> InputEvent;
      [global::System.Diagnostics.DebuggerNonUserCode()]
      internal PointRouteEvaluator(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> routes, Eventive<NumericValue> inputEvent)
      {
        this.Routes = routes;
        this.InputEvent = inputEvent;
      }
    }
  }
}
