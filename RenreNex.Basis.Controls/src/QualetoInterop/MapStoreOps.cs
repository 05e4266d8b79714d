using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;

namespace QualetoInterop;

/// <summary>
/// Loads a registry of keyed simulations and reads all its keys in a run into a map.
/// </summary>
public static partial class MapStoreOps
{
	/// <summary>
	/// Builds the registry of the keys (each made by the dependency rule, bound to the registry
	/// itself) and gives, in every run, the map of the values of all the keys.
	/// </summary>
	internal static Simulation<FSharpMap<T0, Expression>> LoadMap<T0>(IEnumerable<T0> items, FSharpFunc<T0, ISimulationFactory<T0>> dependencyRule,
		FSharpFunc<T0, IEnumerable<T0>> expandRule, FSharpFunc<T0, FSharpOption<T0>> linkRule, FSharpFunc<T0, FSharpOption<T0>> nextRule, Unit unit)
	{
		LazyMapFactory<T0> factory = new LazyMapFactory<T0>(items, dependencyRule, expandRule, linkRule, nextRule, null);
		Lazy<Signal2<T0>> registry = LazyExtensions.Create<Signal2<T0>>(factory);
		// The factory reaches its own Lazy through this field, so the keys are bound to the
		// registry they belong to.
		factory.LazyResult = registry;
		return new Simulation<FSharpMap<T0, Expression>>(new MapSeedRunner<T0>(items, new LazyValueGetter<T0>(registry).Invoke(null)));
	}

	/// <summary>
	/// In a run: computes every key of the registry in the order of the items and gives the map
	/// of the values. Each run gets its own map.
	/// </summary>
	internal static Simulation<FSharpMap<T0, Expression>> RunMapSeed<T0>(IEnumerable<T0> items, Signal2<T0> registry, Unit unit)
	{
		FSharpRef<FSharpMap<T0, Expression>> map = new FSharpRef<FSharpMap<T0, Expression>>(MapModule.Empty<T0, Expression>());
		Simulation<Unit> update = new Simulation<Unit>(new MapUpdateAction<T0>(items, registry, map));
		return new Simulation<FSharpMap<T0, Expression>>(new SequencedMapRun<T0>(update, new Simulation<FSharpMap<T0, Expression>>(new MapRefReader<T0>(map))));
	}

	/// <summary>
	/// The map as the reference holds it now.
	/// </summary>
	internal static Simulation<FSharpMap<T0, Expression>> ReadMapRef<T0>(FSharpRef<FSharpMap<T0, Expression>> map, Unit unit) =>
		new Simulation<FSharpMap<T0, Expression>>(new ConstantMapRun<T0>(map.contents));

	/// <summary>
	/// Stores the value under the key when run.
	/// </summary>
	internal static Simulation<Unit> WriteStoreEntry<T0>(FSharpRef<FSharpMap<T0, Expression>> map, T0 key, Expression value, Unit unit) =>
		new Simulation<Unit>(new StoreWrite<T0>(map, key, value));

	[Serializable]
	internal sealed class StoreWrite<T0> : FSharpFunc<Run, Unit>
	{
		public FSharpRef<FSharpMap<T0, Expression>> MapRef;
		public T0 Key;
		public Expression Value;

		internal StoreWrite(FSharpRef<FSharpMap<T0, Expression>> map, T0 key, Expression value)
		{
			MapRef = map;
			Key = key;
			Value = value;
		}

		public override Unit Invoke(Run x)
		{
			MapRef.contents = MapRef.contents.Add(Key, Value);
			return null;
		}
	}
}
