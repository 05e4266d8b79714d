/*
 * Lifts NumericValue operations (not, and, or and the six comparisons) onto Expression, applying
 * them only when the operands are KnownValue and otherwise yielding Expression.Empty. MapStoreOps
 * builds Simulation closures that keep a map of Expression values in an FSharpRef and write to it.
 * In MapUpdateAction, each key's value simulation is wrapped in StoreValueAction. When that runs,
 * it computes the value and passes it to UpdateStoreEntry, which runs a step chosen by the value
 * before StoreSetAction writes the entry. LazyMapFactory and LazyMapBuilder build a Signal2 whose
 * registry is filled key by key through Signal2.Register, each entry receiving the same Lazy that
 * holds the Signal2 under construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace QualetoInterop;

[AutoOpen]
[CompilationMapping(SourceConstructFlags.Module)]
public static class ExprOperators
{
	/// <summary>
	/// Negates the payload with LiftedOperators.Not and wraps it back with MakeLeft.
	/// </summary>
	[CompilationSourceName("op_PercentPercentBangPercentPercent")]
	public static Expression Evaluate(Expression x)
	{
		// A null x also fails the type test, so null and every non-KnownValue input return Empty
		// instead of throwing.
		if (!(x is Expression.KnownValue))
			return Expression.Empty;
		Expression.KnownValue knownValue = (Expression.KnownValue)x;
		NumericValue payload = knownValue.Payload;
		return Expression.MakeLeft(LiftedOperators.Not(payload));
	}

	/// <summary>
	/// For a KnownValue x, y's result is turned into a NumericValue by ExtractInner, combined with
	/// x's payload by LiftedOperators.And inside the simulation, and wrapped back by WrapInner.
	/// Otherwise the result is a simulation that returns Empty on every run and never invokes y.
	/// </summary>
	[CompilationArgumentCounts(new int[] { 1, 1 })]
	[CompilationSourceName("op_PercentPercentAmpAmpPercentPercent")]
	public static Simulation<Expression> BindSimulation(Expression x, Simulation<Expression> y) =>
		x is Expression.KnownValue knownValue ?
		SimulationModule.Map<NumericValue, Expression>(WrapInner.Instance, LiftedOperators.And(knownValue.Payload, SimulationModule.Map<Expression, NumericValue>(ExtractInner.Instance, y))) :
		new Simulation<Expression>(new ConstantExpr(Expression.Empty));

	/// <summary>
	/// Same shape as BindSimulation, using LiftedOperators.Or and its own extract, wrap and
	/// constant closures; y is only run when x is a KnownValue.
	/// </summary>
	[CompilationArgumentCounts(new int[] { 1, 1 })]
	[CompilationSourceName("op_PercentPercentBarBarPercentPercent")]
	public static Simulation<Expression> AlternativeSimulation(Expression x, Simulation<Expression> y) =>
		x is Expression.KnownValue knownValue ?
		SimulationModule.Map<NumericValue, Expression>(WrapInnerOr.Instance, LiftedOperators.Or(knownValue.Payload, SimulationModule.Map<Expression, NumericValue>(ExtractInnerOr.Instance, y))) :
		new Simulation<Expression>(new ConstantExprOr(Expression.Empty));

	/// <summary>
	/// Both sides must be KnownValue, so if x is known and y is Empty the result is Empty, not
	/// false.
	/// </summary>
	[CompilationArgumentCounts(new int[] { 1, 1 })]
	[CompilationSourceName("op_PercentPercentEqualsPercentPercent")]
	public static Expression EqualTo(Expression x, Expression y) =>
		x is Expression.KnownValue hs && y is Expression.KnownValue hs1 ?
		Expression.MakeLeft(LiftedOperators.Equal(hs.Payload, hs1.Payload)) : Expression.Empty;

	[CompilationArgumentCounts(new int[] { 1, 1 })]
	[CompilationSourceName("op_PercentPercentLessGreaterPercentPercent")]
	public static Expression NotEqualTo(Expression x, Expression y) =>
		x is Expression.KnownValue hs && y is Expression.KnownValue hs1 ?
		Expression.MakeLeft(LiftedOperators.NotEqual(hs.Payload, hs1.Payload)) : Expression.Empty;

	/// <summary>
	/// Operands keep their order: x is the left argument of LiftedOperators.LessThan, and the same
	/// holds for the other comparisons.
	/// </summary>
	[CompilationArgumentCounts(new int[] { 1, 1 })]
	[CompilationSourceName("op_PercentPercentLessPercentPercent")]
	public static Expression LessThan(Expression x, Expression y) =>
		x is Expression.KnownValue hs && y is Expression.KnownValue hs1 ?
		Expression.MakeLeft(LiftedOperators.LessThan(hs.Payload, hs1.Payload)) : Expression.Empty;

	[CompilationArgumentCounts(new int[] { 1, 1 })]
	[CompilationSourceName("op_PercentPercentGreaterPercentPercent")]
	public static Expression GreaterThan(Expression x, Expression y) =>
		x is Expression.KnownValue hs && y is Expression.KnownValue hs1 ?
		Expression.MakeLeft(LiftedOperators.GreaterThan(hs.Payload, hs1.Payload)) : Expression.Empty;

	[CompilationArgumentCounts(new int[] { 1, 1 })]
	[CompilationSourceName("op_PercentPercentLessEqualsPercentPercent")]
	public static Expression LessOrEqual(Expression x, Expression y) =>
		x is Expression.KnownValue hs && y is Expression.KnownValue hs1 ?
		Expression.MakeLeft(LiftedOperators.LessOrEqual(hs.Payload, hs1.Payload)) : Expression.Empty;

	[CompilationArgumentCounts(new int[] { 1, 1 })]
	[CompilationSourceName("op_PercentPercentGreaterEqualsPercentPercent")]
	public static Expression GreaterOrEqual(Expression x, Expression y) =>
		x is Expression.KnownValue hs && y is Expression.KnownValue hs1 ?
		Expression.MakeLeft(LiftedOperators.GreaterOrEqual(hs.Payload, hs1.Payload)) : Expression.Empty;


	/// <summary>
	/// Converts the right operand's result for the And combination inside BindSimulation.
	/// </summary>
	[Serializable]
	internal sealed class ExtractInner : FSharpFunc<Expression, NumericValue>
	{
		[DebuggerNonUserCode]
		internal ExtractInner()
		{
		}

		/// <summary>
		/// A non-KnownValue result, including Empty, becomes a NumericValue built from the boolean
		/// scalar false, so And always receives a payload.
		/// </summary>
		public override NumericValue Invoke(Expression x) =>
			x is Expression.KnownValue ? ((Expression.KnownValue)x).Payload : NumericValue.Create(Cell<bool>.FromBlock(Boxed<bool>.FromScalar(false)));

		/// <summary>
		/// Stateless, so one shared instance serves every call.
		/// </summary>
		internal static readonly ExprOperators.ExtractInner Instance = new ExprOperators.ExtractInner();
	}

	/// <summary>
	/// Rewraps the combined payload as an Expression through MakeLeft, the same constructor the
	/// non-simulated operators use.
	/// </summary>
	[Serializable]
	internal sealed class WrapInner : FSharpFunc<NumericValue, Expression>
	{
		[DebuggerNonUserCode]
		internal WrapInner()
		{
		}

		public override Expression Invoke(NumericValue x) =>
			Expression.MakeLeft(x);

		internal static readonly ExprOperators.WrapInner Instance = new ExprOperators.WrapInner();
	}

	/// <summary>
	/// Ignores the Run and returns the captured expression; used so the non-KnownValue case of
	/// BindSimulation still yields a simulation.
	/// </summary>
	[Serializable]
	internal sealed class ConstantExpr : FSharpFunc<Run, Expression>
	{
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public Expression Value;

		[DebuggerNonUserCodeAttribute]
		internal ConstantExpr(Expression x)
		{
			Value = x;
		}

		public override Expression Invoke(Run x) =>
			Value;
	}

	/// <summary>
	/// Same conversion as ExtractInner but used by AlternativeSimulation; a non-KnownValue right
	/// operand reaches Or as the scalar false.
	/// </summary>
	[Serializable]
	internal sealed class ExtractInnerOr : FSharpFunc<Expression, NumericValue>
	{
		[DebuggerNonUserCodeAttribute]
		internal ExtractInnerOr()
		{
		}

		public override NumericValue Invoke(Expression x) =>
			x is Expression.KnownValue ? ((Expression.KnownValue)x).Payload : NumericValue.Create(Cell<bool>.FromBlock(Boxed<bool>.FromScalar(false)));

		internal static readonly ExprOperators.ExtractInnerOr Instance = new ExprOperators.ExtractInnerOr();
	}

	/// <summary>
	/// Or counterpart of WrapInner.
	/// </summary>
	[Serializable]
	internal sealed class WrapInnerOr : FSharpFunc<NumericValue, Expression>
	{
		[DebuggerNonUserCodeAttribute]
		internal WrapInnerOr()
		{
		}

		public override Expression Invoke(NumericValue x) =>
			Expression.MakeLeft(x);

		internal static readonly ExprOperators.WrapInnerOr Instance = new ExprOperators.WrapInnerOr();
	}

	/// <summary>
	/// Or counterpart of ConstantExpr, holding Empty for AlternativeSimulation's non-KnownValue
	/// case.
	/// </summary>
	[Serializable]
	internal sealed class ConstantExprOr : FSharpFunc<Run, Expression>
	{
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public Expression Value;

		[DebuggerNonUserCodeAttribute]
		internal ConstantExprOr(Expression x)
		{
			Value = x;
		}

		public override Expression Invoke(Run x) =>
			Value;
	}
}

[RequireQualifiedAccess]
[CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class MapStoreOps
{

	/// <summary>
	/// The argument is ignored; the returned simulation wraps the shared NoOpAction.
	/// </summary>
	internal static Simulation<Unit> NoOpSimulation(Unit x) =>
		new Simulation<Unit>(NoOpAction.Instance);

	/// <summary>
	/// Builds a two-step simulation for writing z under key y into the map held by x: a preceding
	/// step chosen from z, then StoreSetAction. Both steps receive the same Run when invoked.
	/// </summary>
	internal static Simulation<Unit> UpdateStoreEntry<TKey>(FSharpRef<FSharpMap<TKey, Expression>> x, TKey y, Expression z)
	{
		Simulation<Unit> simulation;
		// Only a KnownValue whose payload Value is 17 takes this branch; the payload is then cast
		// to ProcessorValue, and a payload of another subtype with that Value would throw
		// InvalidCastException.
		if (z is Expression.KnownValue knownValue && knownValue.Payload.Value == 17)
		{
			// A null option is F#'s None, so a found node gives ChainedAction, which runs it and
			// then a no-op.
			FSharpOption<Simulation<Unit>> action = Mapper.TryGetActionNode(((NumericValue.ProcessorValue)knownValue.Payload).graphValue);
			simulation = action != null ? new Simulation<Unit>(new ChainedAction(action.Value)) : new Simulation<Unit>(DefaultAction.Instance);
		}
		else
			simulation = new Simulation<Unit>(IdleAction.Instance);

		Simulation<Unit> simulation1 = new Simulation<Unit>(new StoreSetAction<TKey>(x, y, z));
		// The chosen step runs first, so any action found for the node runs before the entry is
		// written.
		return new Simulation<Unit>(new SequentialAction(simulation, simulation1));
	}

	/// <summary>
	/// Captures the five arguments of LoadMap so it can be deferred as a Simulation body.
	/// </summary>
	[Serializable]
	internal sealed class LoadMapClosure<T0> : FSharpFunc<Run, FSharpMap<T0, Expression>>
	{
		public IEnumerable<T0> Items;

		public FSharpFunc<T0, ISimulationFactory<T0>> KeySelector;

		public FSharpFunc<T0, IEnumerable<T0>> ChildrenSelector;

		public FSharpFunc<T0, FSharpOption<T0>> LookupFunc;

		public FSharpFunc<T0, FSharpOption<T0>> FallbackSelector;

		[DebuggerNonUserCode]
		internal LoadMapClosure(IEnumerable<T0> x, FSharpFunc<T0, ISimulationFactory<T0>> y, FSharpFunc<T0, IEnumerable<T0>> z, FSharpFunc<T0, FSharpOption<T0>> aa, FSharpFunc<T0, FSharpOption<T0>> ab)
		{
			Items = x;
			KeySelector = y;
			ChildrenSelector = z;
			LookupFunc = aa;
			FallbackSelector = ab;
		}

		public override FSharpMap<T0, Expression> Invoke(Run x)
		{
			// The LoadMap simulation is rebuilt on each invocation, so every run starts from the
			// captured inputs.
			Simulation<FSharpMap<T0, Expression>> simulation = MapStoreOps.LoadMap(Items, KeySelector, ChildrenSelector, LookupFunc, FallbackSelector, null);
			return simulation.Invoke.Invoke(x);
		}
	}

	/// <summary>
	/// Produces a Signal2 whose key registry is built lazily by LazyMapBuilder. The same projectors
	/// are passed on to the Signal2, while the children projector is not given to the builder.
	/// </summary>
	[Serializable]
	internal sealed class LazyMapFactory<T0> : FSharpFunc<Unit, Signal2<T0>>
	{
		public IEnumerable<T0> Sequence;

		public FSharpFunc<T0, ISimulationFactory<T0>> KeyProjector;

		public FSharpFunc<T0, IEnumerable<T0>> ChildrenProjector;

		public FSharpFunc<T0, FSharpOption<T0>> LookupProjector;

		public FSharpFunc<T0, FSharpOption<T0>> FallbackProjector;

		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public Lazy<Signal2<T0>> LazyResult;

		[DebuggerNonUserCodeAttribute]
		internal LazyMapFactory(IEnumerable<T0> x, FSharpFunc<T0, ISimulationFactory<T0>> y, FSharpFunc<T0, IEnumerable<T0>> z, FSharpFunc<T0, FSharpOption<T0>> aa, FSharpFunc<T0, FSharpOption<T0>> ab, Lazy<Signal2<T0>> ac)
		{
			Sequence = x;
			KeyProjector = y;
			ChildrenProjector = z;
			LookupProjector = aa;
			FallbackProjector = ab;
			LazyResult = ac;
		}

		/// <summary>
		/// LazyExtensions.Create defers the builder, so no key is registered until the registry is
		/// first needed.
		/// </summary>
		public override Signal2<T0> Invoke(Unit x) =>
			new Signal2<T0>(LazyExtensions.Create<FSharpMap<T0, Simulation<Expression>>>(new LazyMapBuilder<T0>(Sequence, KeyProjector, LookupProjector, FallbackProjector, LazyResult)), KeyProjector, ChildrenProjector, LookupProjector, FallbackProjector);
	}

	[Serializable]
	internal sealed partial class LazyMapBuilder<T0> : FSharpFunc<Unit, FSharpMap<T0, Simulation<Expression>>>
	{
		public IEnumerable<T0> Sequence;

		public FSharpFunc<T0, ISimulationFactory<T0>> KeyMapper;

		public FSharpFunc<T0, FSharpOption<T0>> LookupMapper;

		public FSharpFunc<T0, FSharpOption<T0>> FallbackMapper;

		/// <summary>
		/// Handed to every Register call so each entry can reach the Signal2 being built.
		/// </summary>
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public Lazy<Signal2<T0>> LazyResult;

		[DebuggerNonUserCodeAttribute]
		internal LazyMapBuilder(IEnumerable<T0> x, FSharpFunc<T0, ISimulationFactory<T0>> y, FSharpFunc<T0, FSharpOption<T0>> z, FSharpFunc<T0, FSharpOption<T0>> aa, Lazy<Signal2<T0>> ab)
		{
			Sequence = x;
			KeyMapper = y;
			LookupMapper = z;
			FallbackMapper = aa;
			LazyResult = ab;
		}
		/// <summary>
		/// Registers every key of the sequence, each bound to the registry that is being built.
		/// </summary>
		public override FSharpMap<T0, Simulation<Expression>> Invoke(Unit x)
		{
			// Holding the map in an FSharpRef lets Register replace the immutable map as keys are
			// added; an empty sequence leaves the empty map.
			FSharpRef<FSharpMap<T0, Simulation<Expression>>> map = new FSharpRef<FSharpMap<T0, Simulation<Expression>>>(MapModule.Empty<T0, Simulation<Expression>>());
			foreach (T0 key in Sequence)
			{
				Signal2<T0>.Register(key, LazyResult, KeyMapper, LookupMapper, FallbackMapper, map);
			}
			// Returns whatever map the ref holds after every key has been registered.
			return map.contents;
		}
	}

	/// <summary>
	/// The first Invoke forces LazyValue; later calls return the cached Signal2.
	/// </summary>
	[Serializable]
	internal sealed class LazyValueGetter<T0> : FSharpFunc<Unit, Signal2<T0>>
	{
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public Lazy<Signal2<T0>> LazyValue;

		[DebuggerNonUserCode]
		internal LazyValueGetter(Lazy<Signal2<T0>> x)
		{
			LazyValue = x;
		}

		public override Signal2<T0> Invoke(Unit x) =>
			LazyValue.Value;
	}

	/// <summary>
	/// Same deferral as LoadMapClosure, running RunMapSeed with the captured sequence and Signal2.
	/// </summary>
	[Serializable]
	internal sealed class MapSeedRunner<T0> : FSharpFunc<Run, FSharpMap<T0, Expression>>
	{
		public IEnumerable<T0> Sequence;

		public Signal2<T0> SeedValue;

		[DebuggerNonUserCode]
		internal MapSeedRunner(IEnumerable<T0> x, Signal2<T0> y)
		{
			Sequence = x;
			SeedValue = y;
		}

		public override FSharpMap<T0, Expression> Invoke(Run x)
		{
			Simulation<FSharpMap<T0, Expression>> simulation = MapStoreOps.RunMapSeed(Sequence, SeedValue, null);
			return simulation.Invoke.Invoke(x);
		}
	}

	[Serializable]
	internal sealed partial class MapUpdateAction<T0> : FSharpFunc<Run, Unit>
	{
		public IEnumerable<T0> Sequence;

		public Signal2<T0> TargetValue;

		public FSharpRef<FSharpMap<T0, Expression>> MapRef;

		[DebuggerNonUserCode]
		internal MapUpdateAction(IEnumerable<T0> x, Signal2<T0> y, FSharpRef<FSharpMap<T0, Expression>> z)
		{
			Sequence = x;
			TargetValue = y;
			MapRef = z;
		}
		/// <summary>
		/// Computes the value of every key in this run, in the order of the sequence, and stores
		/// it under its key.
		/// </summary>
		public override Unit Invoke(Run x)
		{
			foreach (T0 key in Sequence)
			{
				// Items are created and run one key at a time, so a key's value simulation is
				// obtained only after the previous key's store step has run against the same Run.
				Simulation<Unit> store = new Simulation<Unit>(new StoreValueAction<T0>(MapRef, key, TargetValue.Item(key)));
				store.Invoke.Invoke(x);
			}
			// Null is the .NET representation of F# unit.
			return null;
		}
	}

	/// <summary>
	/// Delegates to ReadMapRef on each run rather than capturing the map, so it sees writes made
	/// earlier in the run.
	/// </summary>
	[Serializable]
	internal sealed class MapRefReader<T0> : FSharpFunc<Run, FSharpMap<T0, Expression>>
	{
		public FSharpRef<FSharpMap<T0, Expression>> MapRef;

		[DebuggerNonUserCode]
		internal MapRefReader(FSharpRef<FSharpMap<T0, Expression>> x)
		{
			MapRef = x;
		}

		public override FSharpMap<T0, Expression> Invoke(Run x)
		{
			Simulation<FSharpMap<T0, Expression>> simulation = MapStoreOps.ReadMapRef(MapRef, null);
			return simulation.Invoke.Invoke(x);
		}
	}

	/// <summary>
	/// Runs FirstAction for its effect and discards its unit before running SecondSimulation with
	/// the same Run; this order lets the second step see the first step's writes.
	/// </summary>
	[Serializable]
	internal sealed class SequencedMapRun<T0> : FSharpFunc<Run, FSharpMap<T0, Expression>>
	{
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public Simulation<Unit> FirstAction;

		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public Simulation<FSharpMap<T0, Expression>> SecondSimulation;

		[DebuggerNonUserCode]
		internal SequencedMapRun(Simulation<Unit> x, Simulation<FSharpMap<T0, Expression>> y)
		{
			FirstAction = x;
			SecondSimulation = y;
		}

		public override FSharpMap<T0, Expression> Invoke(Run x)
		{
			FirstAction.Invoke.Invoke(x);
			return SecondSimulation.Invoke.Invoke(x);
		}
	}

	/// <summary>
	/// Defers WriteStoreEntry until the simulation runs, with the ref, key and value captured when
	/// UpdateStoreEntry built it.
	/// </summary>
	[Serializable]
	internal sealed class StoreSetAction<T0> : FSharpFunc<Run, Unit>
	{
		public FSharpRef<FSharpMap<T0, Expression>> MapRef;

		public T0 Key;
		public Expression Value;

		[DebuggerNonUserCode]
		internal StoreSetAction(FSharpRef<FSharpMap<T0, Expression>> x, T0 y, Expression z)
		{
			MapRef = x;
			Key = y;
			Value = z;
		}

		public override Unit Invoke(Run x)
		{
			Simulation<Unit> simulation = MapStoreOps.WriteStoreEntry(MapRef, Key, Value, null);
			return simulation.Invoke.Invoke(x);
		}
	}

	/// <summary>
	/// Composes two unit simulations; the first's result is discarded and the second's returned.
	/// </summary>
	[Serializable]
	internal sealed class SequentialAction : FSharpFunc<Run, Unit>
	{
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public Simulation<Unit> FirstAction;

		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public Simulation<Unit> SecondAction;

		[DebuggerNonUserCode]
		internal SequentialAction(Simulation<Unit> x, Simulation<Unit> y)
		{
			FirstAction = x;
			SecondAction = y;
		}

		public override Unit Invoke(Run x)
		{
			FirstAction.Invoke.Invoke(x);
			return SecondAction.Invoke.Invoke(x);
		}
	}

	/// <summary>
	/// The value is computed inside the run, so the step chosen by UpdateStoreEntry depends on the
	/// value produced in this run, not at construction.
	/// </summary>
	[Serializable]
	internal sealed class StoreValueAction<T0> : FSharpFunc<Run, Unit>
	{
		public FSharpRef<FSharpMap<T0, Expression>> MapRef;

		public T0 Key;

		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public Simulation<Expression> ValueSimulation;

		[DebuggerNonUserCode]
		internal StoreValueAction(FSharpRef<FSharpMap<T0, Expression>> x, T0 y, Simulation<Expression> z)
		{
			MapRef = x;
			Key = y;
			ValueSimulation = z;
		}

		public override Unit Invoke(Run x)
		{
			Expression a = ValueSimulation.Invoke.Invoke(x);
			// The two-step simulation is built and run immediately with the same Run.
			Simulation<Unit> simulation = MapStoreOps.UpdateStoreEntry(MapRef, Key, a);
			return simulation.Invoke.Invoke(x);
		}
	}

	/// <summary>
	/// Does nothing and returns unit; reached only through NoOpSimulation, which ChainedAction runs
	/// after its action.
	/// </summary>
	[Serializable]
	internal sealed class NoOpAction : FSharpFunc<Run, Unit>
	{
		[DebuggerNonUserCodeAttribute]
		internal NoOpAction()
		{
		}

		public override Unit Invoke(Run x)
		{
			return null;
		}


		internal static readonly MapStoreOps.NoOpAction Instance = new MapStoreOps.NoOpAction();
	}

	/// <summary>
	/// Runs the action found by UpdateStoreEntry, discarding its unit, then ends with the no-op
	/// simulation.
	/// </summary>
	[Serializable]
	internal sealed class ChainedAction : FSharpFunc<Run, Unit>
	{
		public Simulation<Unit> Action;

		[DebuggerNonUserCodeAttribute]
		internal ChainedAction(Simulation<Unit> x)
		{
			Action = x;
		}

		public override Unit Invoke(Run x)
		{
			this.Action.Invoke.Invoke(x);
			Simulation<Unit> simulation = MapStoreOps.NoOpSimulation(null);
			return simulation.Invoke.Invoke(x);
		}
	}

	/// <summary>
	/// Does nothing; used when no action node is found for a payload that took the node-lookup
	/// branch.
	/// </summary>
	[Serializable]
	internal sealed class DefaultAction : FSharpFunc<Run, Unit>
	{
		[DebuggerNonUserCodeAttribute]
		internal DefaultAction()
		{
		}

		public override Unit Invoke(Run x)
		{
			return null;
		}


		internal static readonly MapStoreOps.DefaultAction Instance = new MapStoreOps.DefaultAction();
	}

	/// <summary>
	/// Does nothing; chosen for every expression that does not take the node-lookup branch.
	/// </summary>
	[Serializable]
	internal sealed class IdleAction : FSharpFunc<Run, Unit>
	{
		[DebuggerNonUserCodeAttribute]
		internal IdleAction()
		{
		}

		public override Unit Invoke(Run x)
		{
			return null;
		}


		internal static readonly MapStoreOps.IdleAction Instance = new MapStoreOps.IdleAction();
	}

	/// <summary>
	/// Returns the captured map regardless of the Run.
	/// </summary>
	[Serializable]
	internal sealed class ConstantMapRun<T0> : FSharpFunc<Run, FSharpMap<T0, Expression>>
	{
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] public FSharpMap<T0, Expression> Map;

		[DebuggerNonUserCode]
		internal ConstantMapRun(FSharpMap<T0, Expression> x)
		{
			Map = x;
		}

		public override FSharpMap<T0, Expression> Invoke(Run x) =>
			Map;
	}
}
