/*
 * Signal2 is a registry that maps keys to Simulation<Expression> values through a lazily built F#
 * map, together with rule functions that say how each key's simulation is made and which other
 * keys go with it. Add2 collects the keys tied to a new key through ExpandRule and NextRule. It
 * then hands them to a self-referencing LazyStateThunk and forces that thunk to get the next
 * registry. Register turns one key into a memoised simulation bound to the registry's Lazy and
 * adds it to a shared ref-cell map. Item forces the map, while Entries and Simulate leave it
 * unforced.
 */
using Simulation.Qualeto;
using Microsoft.FSharp.Control;
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace QualetoInterop;

[Serializable]
[CompilationMapping(SourceConstructFlags.ObjectType)]
[DefaultMember("Item")]
public class Signal2<T0>
{
    internal FSharpFunc<T0, ISimulationFactory<T0>> DependencyRule;

    internal FSharpFunc<T0, FSharpOption<T0>> LinkRule;

    /// <summary>
    /// Not evaluated until Item, or a caller of Entries, reads Value.
    /// </summary>
    internal Lazy<FSharpMap<T0, Simulation<Expression>>> entries;

    internal FSharpFunc<T0, FSharpOption<T0>> NextRule;

    internal FSharpFunc<T0, IEnumerable<T0>> ExpandRule;

    /// <summary>
    /// The registry over the lazily built map, with the rules that say for every key how its
    /// simulation is made (dependencyRule), which keys depend on it (expandRule), and which key
    /// it is linked to and which comes next (linkRule, nextRule), in the order in which
    /// MapStoreOps.LazyMapFactory and SimulationCatalog.LazyStateThunk pass them.
    /// </summary>
    internal Signal2(Lazy<FSharpMap<T0, Simulation<Expression>>> entries, FSharpFunc<T0, ISimulationFactory<T0>> dependencyRule,
        FSharpFunc<T0, IEnumerable<T0>> expandRule, FSharpFunc<T0, FSharpOption<T0>> linkRule, FSharpFunc<T0, FSharpOption<T0>> nextRule)
    {
        this.entries = entries;
        this.DependencyRule = dependencyRule;
        this.ExpandRule = expandRule;
        this.LinkRule = linkRule;
        this.NextRule = nextRule;
    }

    // The names under which SimulationCatalog reads the rules back.
    internal FSharpFunc<T0, ISimulationFactory<T0>> abq => DependencyRule;

    internal FSharpFunc<T0, IEnumerable<T0>> abt => ExpandRule;

    internal FSharpFunc<T0, FSharpOption<T0>> a => LinkRule;

    internal FSharpFunc<T0, FSharpOption<T0>> abr => NextRule;

    /// <summary>
    /// The registry with the key bound to the simulation; the same as Add2.
    /// </summary>
    public Signal2<T0> A(T0 key, Simulation<Expression> simulation) => Add2(key, simulation);

    /// <summary>
    /// Returns the Lazy itself without forcing it.
    /// </summary>
    [SpecialName]
    public Lazy<FSharpMap<T0, Simulation<Expression>>> Entries()
    {
        return entries;
    }

    /// <summary>
    /// Forces the map; since F# Map indexing throws KeyNotFoundException, asking for an
    /// unregistered key throws rather than returning null.
    /// </summary>
    [SpecialName]
    public Simulation<Expression> Item(T0 key)
    {
        return entries.Value[key];
    }

    public Signal2<T0> Add2(T0 key, Simulation<Expression> simulation)
    {
        Lazy<Signal2<T0>> lazySignal = default(Lazy<Signal2<T0>>);
        // Starts from the key itself, so the set is never empty even if ExpandRule yields nothing.
        FSharpSet<T0> initialKeys = SetModule.Empty<T0>().Add(key);
        FSharpSet<T0> expandedKeys = SimulationHelpers.CreateListSimulation(this, SeqModule.ToList(ExpandRule.Invoke(key)), initialKeys);
        FSharpSet<T0> relatedKeys;
        FSharpOption<T0> nextOption = this.NextRule.Invoke(key);
        FSharpOption<T0> someNext;
        T0 nextKey;
        FSharpSet<T0> withNext;
        FSharpSet<T0> allKeys;
        // An F# None option is null, so this branch runs only when NextRule names a following key;
        // that key and its own expansion join the set.
        if (nextOption != null)
        {
            someNext = nextOption;
            nextKey = someNext.Value;
            withNext = expandedKeys.Add(nextKey);
            allKeys = SimulationHelpers.CreateListSimulation(this, SeqModule.ToList(ExpandRule.Invoke(nextKey)), withNext);
        }
        else
        {
            allKeys = expandedKeys;
        }

        relatedKeys = allKeys;
        // The thunk needs the Lazy that wraps it, but the Lazy needs the thunk, so the thunk first
        // gets the still-null lazySignal. The real one is patched into cos before Value forces it,
        // and forcing must come after that patch.
        FSharpFunc<Unit, Signal2<T0>> thunk = new SimulationCatalog.LazyStateThunk<T0>(this, key, simulation, relatedKeys, lazySignal);
        lazySignal = LazyExtensions.Create(thunk);
        ((SimulationCatalog.LazyStateThunk<T0>)thunk).cos = lazySignal;
        Signal2<T0> result = lazySignal.Value;
        return result;
    }

    /// <summary>
    /// Only constructs an ArraySimulation over the key and the given keys; nothing is run here.
    /// </summary>
    public Simulation<Expression> Simulate(T0 key, T0[] keys)
    {
        return new Simulation<Expression>(new SimulationCatalog.ArraySimulation<T0>(this, key, keys));
    }

    internal static void Register(T0 key, Lazy<Signal2<T0>> lazySignal, FSharpFunc<T0, ISimulationFactory<T0>> dependencyRule, FSharpFunc<T0, FSharpOption<T0>> linkRule, FSharpFunc<T0, FSharpOption<T0>> nextRule, FSharpRef<FSharpMap<T0, Simulation<Expression>>> map)
    {
        // The dependency rule is asked for this key's factory at registration time, while the
        // bound simulation reaches the registry only through lazySignal.
        ISimulationFactory<T0> factory = dependencyRule.Invoke(key);
        Simulation<Expression> memo = SimulationModule.Memo(new Simulation<Expression>(new SimulationCatalog.LazyBindSimulation<T0>(lazySignal, factory)));
        // F# Map.Add replaces an existing binding, so registering a key twice keeps the later
        // simulation.
        map.contents = map.contents.Add(key, memo);
    }
}
