/*
 * Wraps the simulation library's generator blocks in Dial values so that code outside F# can
 * build, combine, query and run them. Nearly every public method takes the same path: read the
 * Boxed generator held by a Dial, or the boxed stream, signal or block held by another wrapper. It
 * then passes that value, with any integer argument, to an ArrayOps helper and wraps the helper's
 * result again with Dial.Create, Cell<int>.Create or HoldingTimeExpr.Create. The three nested
 * function classes are stateless singletons that serve as the per-element operation for the
 * ArrayOps mapping helpers. This class keeps no state of its own between calls.
 */
namespace QualetoInterop;

using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;

/// <summary>
/// These attributes mark the class as an F# module whose members F# callers must reach through the
/// module name.
/// </summary>
[global::Microsoft.FSharp.Core.RequireQualifiedAccessAttribute, global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module), global::Microsoft.FSharp.Core.CompilationRepresentationAttribute(global::Microsoft.FSharp.Core.CompilationRepresentationFlags.ModuleSuffix)]
public static class GeneratorBlocks
{
	/// <summary>
	/// Hands back the Boxed generator as it is, with no ArrayOps call and no new wrapper.
	/// </summary>
	public static global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> GetBlock(global::QualetoInterop.Dial x)
	{
		return x.Generator;
	}

	/// <summary>
	/// The argument counts of one and one record that the F# signature takes the two parameters as
	/// separate curried groups; every two-argument method below carries the same attribute.
	/// </summary>
	[global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]
		{
			1,
			1
		})]
	public static global::QualetoInterop.Dial Chain(int x, global::QualetoInterop.Dial[] y)
	{
		// The empty check runs before any allocation, so an empty array fails with
		// NumericException instead of reaching CombineAll; a null array throws
		// NullReferenceException here when Length is read.
		if (y.Length == 0)
		{
			throw new global::QualetoInterop.NumericException("The array has zero length.");
		}
		// Holds only the Boxed generators, because CombineAll works on those and not on the Dial
		// wrappers.
		global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>[] generators = new global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>[y.Length];
		// Copies in order so that generators[i] always comes from y[i]; with y of three Dials,
		// generators gets exactly three entries.
		for (int i = 0; i < generators.Length; i++)
		{
			generators[i] = y[i].Generator;
		}
		// The integer x reaches CombineAll unchanged, and the combined result is wrapped as a new
		// Dial.
		return global::QualetoInterop.Dial.Create(ArrayOps.CombineAll<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(x, generators));
	}

	[global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]
		{
			1,
			1
		})]
	public static global::QualetoInterop.Dial Repeat(global::QualetoInterop.Dial x, int y)
	{
		// Repeat builds a new Dial from GetElement applied to x's generator and y, and leaves x
		// itself untouched.
		global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> generator = x.Generator;
		return global::QualetoInterop.Dial.Create(ArrayOps.GetElement<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(generator, y));
	}

	/// <summary>
	/// The Cell&lt;int&gt; returned here is filled from ArrayOps.GetStartIndices.
	/// </summary>
	public static global::QualetoInterop.Cell<int> GetCount(global::QualetoInterop.Dial x)
	{
		global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> generator = x.Generator;
		return global::QualetoInterop.Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(generator));
	}

	[global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]
		{
			1,
			1
		})]
	public static global::QualetoInterop.Cell<int> GetCountAt(global::QualetoInterop.Dial x, int y)
	{
		global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> generator = x.Generator;
		// Same pattern as GetCount, with y also passed so that GetStartIndexAt is used.
		return global::QualetoInterop.Cell<int>.Create(ArrayOps.GetStartIndexAt<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(generator, y));
	}

	/// <summary>
	/// The Cell&lt;int&gt; returned here is filled from ArrayOps.GetEndIndices; GetTotalAt below
	/// adds the integer y and calls GetEndIndexAt.
	/// </summary>
	public static global::QualetoInterop.Cell<int> GetTotal(global::QualetoInterop.Dial x)
	{
		global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> generator = x.Generator;
		return global::QualetoInterop.Cell<int>.Create(ArrayOps.GetEndIndices<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(generator));
	}

	[global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]
		{
			1,
			1
		})]
	public static global::QualetoInterop.Cell<int> GetTotalAt(global::QualetoInterop.Dial x, int y)
	{
		global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> generator = x.Generator;
		return global::QualetoInterop.Cell<int>.Create(ArrayOps.GetEndIndexAt<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(generator, y));
	}

	/// <summary>
	/// The Cell&lt;int&gt; returned here is filled from ArrayOps.GetLowerBounds; GetTallyAt below
	/// adds y and calls GetLowerBoundAt.
	/// </summary>
	public static global::QualetoInterop.Cell<int> GetTally(global::QualetoInterop.Dial x)
	{
		global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> generator = x.Generator;
		return global::QualetoInterop.Cell<int>.Create(ArrayOps.GetLowerBounds<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(generator));
	}

	[global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]
		{
			1,
			1
		})]
	public static global::QualetoInterop.Cell<int> GetTallyAt(global::QualetoInterop.Dial x, int y)
	{
		global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> generator = x.Generator;
		return global::QualetoInterop.Cell<int>.Create(ArrayOps.GetLowerBoundAt<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(generator, y));
	}

	/// <summary>
	/// Unlike the Get methods above, this returns the plain int from ArrayOps.GetCount without
	/// wrapping it in a Cell.
	/// </summary>
	public static int GetIndex(global::QualetoInterop.Dial x)
	{
		return ArrayOps.GetCount<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(x.Generator);
	}

	[global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]
		{
			1,
			1
		})]
	public static global::QualetoInterop.HoldingTimeExpr Attach(global::QualetoInterop.Dial x, global::QualetoInterop.ProcessRef y)
	{
		// The block comes from the ProcessRef and the generator from the Dial. Map2Array pairs
		// them and applies RunBlockInStartTime to each pair, so the result holds Simulation<Unit>
		// values.
		global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>> block = y.Block;
		global::QualetoInterop.Boxed<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> generator = x.Generator;
		return global::QualetoInterop.HoldingTimeExpr.Create(ArrayOps.Map2Array<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>(GeneratorBlocks.RunBlockInStartTime.Instance, generator, block));
	}

	public static global::QualetoInterop.Dial FromStream(global::QualetoInterop.Matrix x)
	{
		global::QualetoInterop.Boxed<Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> stream = x.Stream;
		// Each stream is turned into a generator block by StreamToGenerator, and the mapped result
		// becomes a new Dial.
		return global::QualetoInterop.Dial.Create(ArrayOps.MapArray<Simulation.Qualeto.Stream<Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(GeneratorBlocks.StreamToGenerator.Instance, stream));
	}

	public static global::QualetoInterop.Dial FromSignal(global::QualetoInterop.AwaitSignal x)
	{
		global::QualetoInterop.Boxed<Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>> signal = x.Signal;
		// Mirrors FromStream, with SignalToGenerator turning each signal into a generator block.
		return global::QualetoInterop.Dial.Create(ArrayOps.MapArray<Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(GeneratorBlocks.SignalToGenerator.Instance, signal));
	}

	/// <summary>
	/// Applies GetElement once for each entry of x from position y to the end, feeding each result
	/// into the next step. For x = [2, 5] and y = 0, z first becomes GetElement(z, 2) and then
	/// GetElement of that result with 5. When y equals x.Length, z is returned unchanged.
	/// </summary>
	internal static global::QualetoInterop.Dial ChainIndices(int[] x, int y, global::QualetoInterop.Dial z)
	{
		while (y != x.Length)
		{
			// z is reassigned on every pass, so each index acts on the Dial built by the step
			// before, not on the original argument.
			z = global::QualetoInterop.Dial.Create(ArrayOps.GetElement<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>(z.Generator, x[y]));
			y++;
		}
		return z;
	}

	/// <summary>
	/// Serves as the two-argument function that Attach passes to Map2Array; it has no fields, so
	/// one shared instance is enough.
	/// </summary>
	[global::System.Serializable]
	internal sealed class RunBlockInStartTime : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal RunBlockInStartTime()
		{
		}

		public override Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> Invoke(Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> x, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit> y)
		{
			// Reads from the inside out: BlockModule.Run joins the block y to the generator's
			// Invoke, ProcModule.Run turns that into a process, and EventiveModule.RunInStartTime
			// yields the Simulation<Unit> that runs it at start time.
			return Simulation.Qualeto.EventiveModule.RunInStartTime<global::Microsoft.FSharp.Core.Unit>(Simulation.Qualeto.ProcModule.Run(Simulation.Qualeto.Blocks.BlockModule.Run<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>, global::Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.Unit>(y, x.Invoke)));
		}

		/// <summary>
		/// A single shared instance is reused by every Attach call.
		/// </summary>
		internal static readonly global::QualetoInterop.GeneratorBlocks.RunBlockInStartTime Instance = new global::QualetoInterop.GeneratorBlocks.RunBlockInStartTime();
	}

	[global::System.Serializable]
	internal sealed class StreamToGenerator : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Stream<global::Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal StreamToGenerator()
		{
		}

		public override Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> Invoke(global::Simulation.Qualeto.Stream<global::Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> x)
		{
			// The literal 0 goes to ByStream as its first argument unchanged for every stream.
			return Simulation.Qualeto.Blocks.GeneratorBlockModule.ByStream<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(0, x);
		}

		/// <summary>
		/// A single shared instance is reused by every FromStream call.
		/// </summary>
		internal static readonly global::QualetoInterop.GeneratorBlocks.StreamToGenerator Instance = new global::QualetoInterop.GeneratorBlocks.StreamToGenerator();
	}

	[global::System.Serializable]
	internal sealed class SignalToGenerator : global::Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>>>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal SignalToGenerator()
		{
		}

		public override Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> Invoke(Simulation.Qualeto.Signal<Simulation.Qualeto.Arrival<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>> x)
		{
			// The literal 0 goes to BySignal as its first argument unchanged, just as in
			// StreamToGenerator.
			return Simulation.Qualeto.Blocks.GeneratorBlockModule.BySignal<global::Microsoft.FSharp.Collections.FSharpMap<string, object>>(0, x);
		}

		/// <summary>
		/// A single shared instance is reused by every FromSignal call.
		/// </summary>
		internal static readonly global::QualetoInterop.GeneratorBlocks.SignalToGenerator Instance = new global::QualetoInterop.GeneratorBlocks.SignalToGenerator();
	}
}
