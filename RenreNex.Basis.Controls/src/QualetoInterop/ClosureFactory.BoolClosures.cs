namespace QualetoInterop
{
  public static partial class ClosureFactory
  {
    internal sealed partial class DynamicAndThen : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, bool>
    {
      /// <summary>
      /// Evaluates Source at the point to get a Cell&lt;bool&gt;, turns that cell through
      /// ToExpressionPair and ArrayOps.GetScalar into a function over a pair of Transact maps,
      /// applies it to Pair, and evaluates the resulting Eventive at the same point.
      /// </summary>
      public override bool Invoke(global::Simulation.Qualeto.Point point)
      {
        // Source is evaluated exactly once per call, and the cell it yields decides which
        // expression is built, so the result can differ from point to point.
        global::QualetoInterop.Cell<bool> outcome = Source.Invoke.Invoke(point);
        global::Simulation.Qualeto.Eventive<bool> result;
        // ToExpressionPair returns the expression in a Boxed holder, and GetScalar on the next
        // line takes the single function out of it before it can be applied.
        global::QualetoInterop.Boxed<global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>>> boxed = ToExpressionPair<bool>(outcome);
        global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>> expression = global::QualetoInterop.ArrayOps.GetScalar<global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<bool>>>(boxed);
        // The Transact pair held in Pair is the only argument, so the same pair is fed to every
        // expression that Source produces.
        global::Simulation.Qualeto.Eventive<bool> eventive = expression.Invoke(this.Pair);
        // The Eventive is wrapped in EventiveLiftBool, which evaluates it at the point and rewraps
        // the value as a constant. For example, if eventive yields true at point p, the line below
        // returns true for p.
        result = new global::Simulation.Qualeto.Eventive<bool>(new global::QualetoInterop.ClosureFactory.EventiveLiftBool(eventive));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Point function that ignores its argument and returns the bool it was built with.
    /// EventiveLiftBool uses it to turn a bool that has already been computed back into an
    /// Eventive.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantPointBool : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, bool>
    {
      /// <summary>
      /// The field is public and writable, so assigning it after construction changes the result of
      /// every later Invoke on this instance.
      /// </summary>
      public bool Value;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ConstantPointBool(bool value)
      {
        this.Value = value;
      }

      public override bool Invoke(global::Simulation.Qualeto.Point point)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Point function that evaluates a wrapped Eventive&lt;bool&gt; and hands the value back
    /// through a constant Eventive, so the point is read only by Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EventiveLiftBool : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Eventive<bool> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EventiveLiftBool(global::Simulation.Qualeto.Eventive<bool> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Inner is evaluated once. The value then comes out of a fresh ConstantPointBool evaluated
      /// at the same point, and that closure ignores the point, so the returned bool always equals
      /// what Inner gave.
      /// </summary>
      public override bool Invoke(global::Simulation.Qualeto.Point point)
      {
        bool value = this.Inner.Invoke.Invoke(point);
        global::Simulation.Qualeto.Eventive<bool> result = new global::Simulation.Qualeto.Eventive<bool>(new global::QualetoInterop.ClosureFactory.ConstantPointBool(value));
        return result.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Point function that returns false for any point. It holds no state, so the single shared
    /// Instance can serve every caller.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AlwaysFalse : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AlwaysFalse()
      {
      }

      public override bool Invoke(global::Simulation.Qualeto.Point point)
      {
        return false;
      }

      /// <summary>
      /// Created once when the class is first used; callers should take Instance rather than
      /// constructing a new object, since every instance behaves the same.
      /// </summary>
      internal static readonly global::QualetoInterop.ClosureFactory.AlwaysFalse Instance = new global::QualetoInterop.ClosureFactory.AlwaysFalse();
    }

    /// <summary>
    /// Run function that ignores the Run and returns the captured Cell&lt;bool&gt; reference
    /// unchanged. ReturnTrueRun, RunValueWrapper, RunValueBox and DynamicsRunAlt have the same
    /// body.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunValueHolder : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::QualetoInterop.Cell<bool>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.Cell<bool> Result;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RunValueHolder(global::QualetoInterop.Cell<bool> result)
      {
        this.Result = result;
      }

      /// <summary>
      /// No copy is made: every call returns the same Cell reference, so callers share whatever
      /// that cell holds.
      /// </summary>
      public override global::QualetoInterop.Cell<bool> Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Same behaviour as RunValueHolder: the Run argument is ignored and the stored cell is
    /// returned as-is.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ReturnTrueRun : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::QualetoInterop.Cell<bool>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.Cell<bool> Result;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ReturnTrueRun(global::QualetoInterop.Cell<bool> result)
      {
        this.Result = result;
      }

      public override global::QualetoInterop.Cell<bool> Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Run function that binds a captured simulation to a boolean Parameter through BindCondition
    /// and runs the result on the Run it is given.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ParameterBindAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::QualetoInterop.Cell<bool>>
    {
      /// <summary>
      /// Simulation producing a Cell&lt;bool&gt;; it is passed through to BindCondition together
      /// with Parameter.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      public global::Simulation.Qualeto.Parameter<bool> Parameter;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ParameterBindAlt(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation, global::Simulation.Qualeto.Parameter<bool> parameter)
      {
        this.Simulation = simulation;
        this.Parameter = parameter;
      }

      /// <summary>
      /// BindCondition is called anew on each Invoke with a null third argument. The simulation it
      /// returns runs on this same Run, so nothing is cached between calls or between runs.
      /// </summary>
      public override global::QualetoInterop.Cell<bool> Invoke(global::Simulation.Qualeto.Run run)
      {
        global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> bound = BindCondition(this.Simulation, this.Parameter, null);
        return bound.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Adapts a Parameter&lt;bool&gt; to a plain Run-to-bool function by reading the parameter for
    /// the run it is given.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ParameterRunGetter : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, bool>
    {
      public global::Simulation.Qualeto.Parameter<bool> Parameter;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ParameterRunGetter(global::Simulation.Qualeto.Parameter<bool> parameter)
      {
        this.Parameter = parameter;
      }

      /// <summary>
      /// The Run is passed straight through, so the value comes entirely from the parameter's own
      /// Invoke for that run.
      /// </summary>
      public override bool Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Parameter.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Run function that first evaluates a boolean condition and then lets SimulationOrTrue choose,
    /// from that bool and the captured simulation, which simulation to run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationRunBind : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::QualetoInterop.Cell<bool>>
    {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Simulation<bool> Condition;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SimulationRunBind(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation, global::Simulation.Qualeto.Simulation<bool> condition)
      {
        this.Simulation = simulation;
        this.Condition = condition;
      }

      /// <summary>
      /// The order matters: Condition runs first, its bool goes to SimulationOrTrue, and the
      /// selected simulation then runs on the same Run object that the condition saw.
      /// </summary>
      public override global::QualetoInterop.Cell<bool> Invoke(global::Simulation.Qualeto.Run run)
      {
        bool value = Condition.Invoke.Invoke(run);
        global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> selected = SimulationOrTrue(this.Simulation, value);
        return selected.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Another Run function that returns its captured cell for any run, as RunValueHolder does.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunValueWrapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::QualetoInterop.Cell<bool>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.Cell<bool> Result;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RunValueWrapper(global::QualetoInterop.Cell<bool> result)
      {
        this.Result = result;
      }

      public override global::QualetoInterop.Cell<bool> Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Same pattern as ParameterBindAlt, but the condition is a Simulation&lt;bool&gt; rather than
    /// a Parameter&lt;bool&gt;, so this selects the matching BindCondition overload.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationBindAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::QualetoInterop.Cell<bool>>
    {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      public global::Simulation.Qualeto.Simulation<bool> Condition;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SimulationBindAlt(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation, global::Simulation.Qualeto.Simulation<bool> condition)
      {
        this.Simulation = simulation;
        this.Condition = condition;
      }

      /// <summary>
      /// BindCondition is rebuilt on each call with null as its third argument and runs at once on
      /// the given Run.
      /// </summary>
      public override global::QualetoInterop.Cell<bool> Invoke(global::Simulation.Qualeto.Run run)
      {
        global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> bound = BindCondition(this.Simulation, this.Condition, null);
        return bound.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Like SimulationRunBind, but the evaluated condition goes to SimulationOrTrueRun instead of
    /// SimulationOrTrue.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationBindLift : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::QualetoInterop.Cell<bool>>
    {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      public global::Simulation.Qualeto.Simulation<bool> Condition;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SimulationBindLift(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation, global::Simulation.Qualeto.Simulation<bool> condition)
      {
        this.Simulation = simulation;
        this.Condition = condition;
      }

      /// <summary>
      /// The condition is evaluated first on the Run; the bool and the captured simulation pick the
      /// simulation that then runs on the same Run.
      /// </summary>
      public override global::QualetoInterop.Cell<bool> Invoke(global::Simulation.Qualeto.Run run)
      {
        bool value = Condition.Invoke.Invoke(run);
        global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> selected = SimulationOrTrueRun(this.Simulation, value);
        return selected.Invoke.Invoke(run);
      }
    }

    /// <summary>
    /// Run function that ignores its argument and returns the captured Cell&lt;bool&gt; reference.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunValueBox : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::QualetoInterop.Cell<bool>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.Cell<bool> Result;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RunValueBox(global::QualetoInterop.Cell<bool> result)
      {
        this.Result = result;
      }

      public override global::QualetoInterop.Cell<bool> Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Point-level counterpart of SimulationBindAlt: BindCondition combines the simulation with a
    /// Dynamics&lt;bool&gt; and yields a Dynamics&lt;bool&gt; evaluated at the given point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsApplyParameter : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, bool>
    {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      public global::Simulation.Qualeto.Dynamics<bool> Dynamics;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DynamicsApplyParameter(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation, global::Simulation.Qualeto.Dynamics<bool> dynamics)
      {
        this.Simulation = simulation;
        this.Dynamics = dynamics;
      }

      /// <summary>
      /// The bound Dynamics is created anew for each point, and the null third argument matches the
      /// Run-level variants.
      /// </summary>
      public override bool Invoke(global::Simulation.Qualeto.Point point)
      {
        global::Simulation.Qualeto.Dynamics<bool> bound = BindCondition(this.Simulation, this.Dynamics, null);
        return bound.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Point function that evaluates Dynamics, passes the bool and the captured simulation to
    /// DynamicsOrFalseConstant, and evaluates the Dynamics it returns at the same point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsBindLift : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, bool>
    {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      public global::Simulation.Qualeto.Dynamics<bool> Dynamics;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DynamicsBindLift(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation, global::Simulation.Qualeto.Dynamics<bool> dynamics)
      {
        this.Simulation = simulation;
        this.Dynamics = dynamics;
      }

      /// <summary>
      /// Dynamics is read once per point before the selection, so the choice passed to
      /// DynamicsOrFalseConstant always reflects the value at this exact point.
      /// </summary>
      public override bool Invoke(global::Simulation.Qualeto.Point point)
      {
        bool value = Dynamics.Invoke.Invoke(point);
        global::Simulation.Qualeto.Dynamics<bool> selected = DynamicsOrFalseConstant(this.Simulation, value);
        return selected.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Point function that returns true for any point. It keeps no state, so the shared Instance
    /// below can be reused everywhere.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AlwaysTrue2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AlwaysTrue2()
      {
      }

      public override bool Invoke(global::Simulation.Qualeto.Point point)
      {
        return true;
      }

      internal static readonly global::QualetoInterop.ClosureFactory.AlwaysTrue2 Instance = new global::QualetoInterop.ClosureFactory.AlwaysTrue2();
    }

    /// <summary>
    /// Lifts a Run-level simulation to a Point-level function by running it on the point's Run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunSimulationOfPoint : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::QualetoInterop.Cell<bool>>
    {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RunSimulationOfPoint(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation)
      {
        this.Simulation = simulation;
      }

      /// <summary>
      /// Only point.Run is read; the rest of the Point is ignored, so the simulation sees just the
      /// run that owns the point.
      /// </summary>
      public override global::QualetoInterop.Cell<bool> Invoke(global::Simulation.Qualeto.Point point)
      {
        return this.Simulation.Invoke.Invoke(point.Run);
      }
    }

    /// <summary>
    /// Point function that evaluates a Dynamics yielding a Cell&lt;bool&gt;, converts that cell
    /// into a Dynamics&lt;bool&gt; and evaluates it at the same point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsBindPoint : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Dynamics<global::QualetoInterop.Cell<bool>> Dynamics;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DynamicsBindPoint(global::Simulation.Qualeto.Dynamics<global::QualetoInterop.Cell<bool>> dynamics)
      {
        this.Dynamics = dynamics;
      }

      /// <summary>
      /// Two evaluations take place at the same point: one produces the cell, and the Dynamics
      /// derived from that cell gives the bool that is returned.
      /// </summary>
      public override bool Invoke(global::Simulation.Qualeto.Point point)
      {
        global::QualetoInterop.Cell<bool> outcome = this.Dynamics.Invoke.Invoke(point);
        // ArrayOps.GetScalar takes the single Dynamics<bool> out of what ToDynamics returns, in
        // the same way GetScalar unwraps the Boxed expression in DynamicAndThen.
        global::Simulation.Qualeto.Dynamics<bool> converted = ArrayOps.GetScalar(ToDynamics<bool>(outcome));
        return converted.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Point function that returns its stored bool and ignores the point, with the same behaviour
    /// as ConstantPointBool.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantPointValue : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, bool>
    {
      public bool Value;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ConstantPointValue(bool value)
      {
        this.Value = value;
      }

      public override bool Invoke(global::Simulation.Qualeto.Point point)
      {
        return this.Value;
      }
    }

    /// <summary>
    /// Point function that evaluates Dynamics once and returns that value through the constant
    /// Dynamics built by ConstantDynamics.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsLiftPoint : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Dynamics<bool> Dynamics;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DynamicsLiftPoint(global::Simulation.Qualeto.Dynamics<bool> dynamics)
      {
        this.Dynamics = dynamics;
      }

      /// <summary>
      /// Dynamics is read first and ConstantDynamics fixes the value, so a result of false at point
      /// p gives false when the constant is evaluated at p.
      /// </summary>
      public override bool Invoke(global::Simulation.Qualeto.Point point)
      {
        bool value = this.Dynamics.Invoke.Invoke(point);
        global::Simulation.Qualeto.Dynamics<bool> constant = ConstantDynamics(value);
        return constant.Invoke.Invoke(point);
      }
    }

    /// <summary>
    /// Run function that returns the captured cell for any run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsRunAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::QualetoInterop.Cell<bool>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::QualetoInterop.Cell<bool> Result;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DynamicsRunAlt(global::QualetoInterop.Cell<bool> result)
      {
        this.Result = result;
      }

      public override global::QualetoInterop.Cell<bool> Invoke(global::Simulation.Qualeto.Run run)
      {
        return this.Result;
      }
    }

    /// <summary>
    /// Process body over a (Transact, ProcId, ContParams, Point) tuple that runs a block condition
    /// for the transact unless a cancellation is pending.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockBindAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool> Block;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BlockBindAlt(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool> block)
      {
        this.Simulation = simulation;
        this.Block = block;
      }

      /// <summary>
      /// The Transact comes from the argument tuple, not from a field, so one instance serves every
      /// transact that reaches it.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point> args)
      {
        global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact = args.Item1;
        global::Simulation.Qualeto.ProcId procId = args.Item2;
        global::Simulation.Qualeto.ContParams<bool> contParams = args.Item3;
        global::Simulation.Qualeto.Point point = args.Item4;
        // A pending cancellation is handled before any work: the flag is cleared, CCont is called
        // with null as the F# unit and the point, and the block is not run.
        if (contParams.Aux.Id.CancellationActivated)
        {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
        }
        else
        {
          // RunBlockCondition builds the process from the simulation, block and transact, and it
          // starts with the caller's ProcId, ContParams and point. Unlike ProcessBlockRun2, an
          // exception here is not caught and goes to the caller.
          global::Simulation.Qualeto.Proc<bool> process = RunBlockCondition(this.Simulation, this.Block, transact);
          return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point>(procId, contParams, point));
        }
      }
    }

    /// <summary>
    /// Process that runs Block against the captured Transact, wraps the result in ProcessWrapper so
    /// that the block's bool reaches ProcessContinuation, and starts it with the incoming
    /// continuation parameters.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProcessBlockRun2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      public global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool> Block;

      /// <summary>
      /// Fixed when the closure is built, so every start of this process runs the block against the
      /// same transact.
      /// </summary>
      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProcessBlockRun2(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation, global::Simulation.Qualeto.Blocks.Block<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool> block, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact)
      {
        this.Simulation = simulation;
        this.Block = block;
        this.Transact = transact;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point> args)
      {
        global::Simulation.Qualeto.ProcId procId = args.Item1;
        global::Simulation.Qualeto.ContParams<bool> contParams = args.Item2;
        global::Simulation.Qualeto.Point point = args.Item3;
        // If a cancellation is pending, the flag is cleared and CCont runs with the point; the
        // block is never started.
        if (contParams.Aux.Id.CancellationActivated)
        {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
        }
        else
        {
          // The process is only built inside the try and is started after it, so just failures
          // from BlockModule.Run or the wrapper's construction reach ECont; an exception thrown
          // while the started process runs goes to the caller.
          global::Simulation.Qualeto.Proc<bool> process = default;
          global::System.Exception error = null;
          try
          {
            // BlockModule.Run turns the block and transact into a Proc<bool>, whose result
            // ProcessWrapper later gives to ProcessContinuation.
            global::Simulation.Qualeto.Proc<bool> blockProcess = global::Simulation.Qualeto.Blocks.BlockModule.Run<global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool>(this.Transact, this.Block);
            process = new global::Simulation.Qualeto.Proc<bool>(new global::QualetoInterop.ClosureFactory.ProcessWrapper(this.Simulation, this.Transact, blockProcess));
          }
          catch (global::System.Exception ex)
          {
            error = ex;
          }
          if (error == null)
          {
            return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point>(procId, contParams, point));
          }
          else
          {
            // Build failures go to the error continuation with the exception and the current point
            // instead of being rethrown.
            return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.ECont, error, point);
          }
        }
      }
    }

    /// <summary>
    /// Two-argument continuation that receives a block's bool result and a point, then chooses and
    /// starts the next process with the ContParams that were in place before ProcessWrapper
    /// replaced the continuation.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProcessContinuation : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<bool, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ProcId ProcId;

      /// <summary>
      /// These are the outer continuation parameters captured by ProcessWrapper, not the nextParams
      /// that carry this continuation, so the selected process reports to the original success,
      /// cancel and error continuations.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.ContParams<bool> Params;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProcessContinuation(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, global::Simulation.Qualeto.ProcId procId, global::Simulation.Qualeto.ContParams<bool> contParams)
      {
        this.Simulation = simulation;
        this.Transact = transact;
        this.ProcId = procId;
        this.Params = contParams;
      }

      /// <summary>
      /// This method does no cancellation check of its own; of the processes it can start,
      /// ContinueWithTrue checks on entry.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(bool value, global::Simulation.Qualeto.Point point)
      {
        // Same build-then-start split as in ProcessBlockRun2: only exceptions thrown while
        // choosing and building the process reach ECont.
        global::Simulation.Qualeto.Proc<bool> process = default;
        global::System.Exception error = null;
        try
        {
          // Assigned only in the false branch, where it becomes the process argument of
          // ProcWithContParams.
          global::Simulation.Qualeto.Proc<global::QualetoInterop.Cell<bool>> fallback;
          global::Simulation.Qualeto.Proc<bool> selected;
          // On true the shared ContinueWithTrue is used and the original continuation receives
          // true. On false the captured simulation is wrapped in ProcessSimulationHolder and
          // combined with Transact by ProcWithContParams into a Proc<bool>.
          if (value)
          {
            selected = new global::Simulation.Qualeto.Proc<bool>(global::QualetoInterop.ClosureFactory.ContinueWithTrue.Instance);
          }
          else
          {
            fallback = new global::Simulation.Qualeto.Proc<global::QualetoInterop.Cell<bool>>(new global::QualetoInterop.ClosureFactory.ProcessSimulationHolder(this.Simulation));
            selected = new global::Simulation.Qualeto.Proc<bool>(new global::QualetoInterop.ClosureFactory.ProcWithContParams(this.Transact, fallback));
          }
          process = selected;
        }
        catch (global::System.Exception ex)
        {
          error = ex;
        }
        if (error == null)
        {
          // Started with the ProcId and Params stored at construction and the point at which the
          // block finished.
          return process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point>(ProcId, Params, point));
        }
        else
        {
          return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Exception, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(Params.Aux.ECont, error, point);
        }
      }
    }

    /// <summary>
    /// Process wrapper that runs an inner Proc&lt;bool&gt; with its success continuation swapped
    /// for ProcessContinuation, so the inner result decides what runs next.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProcessWrapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      public global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Simulation.Qualeto.Proc<bool> Process;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProcessWrapper(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation, global::Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, global::Simulation.Qualeto.Proc<bool> process)
      {
        this.Simulation = simulation;
        this.Transact = transact;
        this.Process = process;
      }

      /// <summary>
      /// Like the other process closures, a pending cancellation is cleared and sent to CCont
      /// before the inner process is started.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point> args)
      {
        global::Simulation.Qualeto.ProcId procId = args.Item1;
        global::Simulation.Qualeto.ContParams<bool> contParams = args.Item2;
        global::Simulation.Qualeto.Point point = args.Item3;
        if (contParams.Aux.Id.CancellationActivated)
        {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
        }
        else
        {
          // ProcessContinuation fits this curried type because the optimized two-argument closure
          // base derives from FSharpFunc<bool, FSharpFunc<Point, Unit>>, and InvokeFast can still
          // call it in a single step.
          global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>> continuation = new global::QualetoInterop.ClosureFactory.ProcessContinuation(this.Simulation, this.Transact, procId, contParams);
          // Only the success continuation is replaced; Aux, with its Id, CCont and ECont, is
          // reused, so a cancellation or error inside Process goes straight to the outer handlers
          // and skips the boolean choice.
          global::Simulation.Qualeto.ContParams<bool> nextParams = new global::Simulation.Qualeto.ContParams<bool>(continuation, contParams.Aux);
          return this.Process.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point>(procId, nextParams, point));
        }
      }
    }

    /// <summary>
    /// Process that finishes at once with true unless a cancellation is pending. It keeps no state,
    /// so the shared Instance is used.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ContinueWithTrue : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ContinueWithTrue()
      {
      }

      /// <summary>
      /// ProcId is ignored; only ContParams and the point are needed to continue.
      /// </summary>
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<bool>, global::Simulation.Qualeto.Point> args)
      {
        global::Simulation.Qualeto.ContParams<bool> contParams = args.Item2;
        global::Simulation.Qualeto.Point point = args.Item3;
        if (contParams.Aux.Id.CancellationActivated)
        {
          contParams.Aux.Id.DeactivateCancellation();
          return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Aux.CCont, null, point);
        }
        else
        {
          // The success continuation gets true and the current point, both passed through
          // InvokeFast.
          return global::Microsoft.FSharp.Core.FSharpFunc<bool, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(contParams.Cont, true, point);
        }
      }

      internal static readonly global::QualetoInterop.ClosureFactory.ContinueWithTrue Instance = new global::QualetoInterop.ClosureFactory.ContinueWithTrue();
    }

    [global::System.Serializable]
    internal sealed partial class ProcessSimulationHolder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::QualetoInterop.Cell<bool>>, global::Simulation.Qualeto.Point>, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// The simulation that ProcessContinuation hands over as the fallback to run when the block's
      /// result is false.
      /// </summary>
      public global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> Simulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProcessSimulationHolder(global::Simulation.Qualeto.Simulation<global::QualetoInterop.Cell<bool>> simulation)
      {
        this.Simulation = simulation;
      }
    }
  }
}
