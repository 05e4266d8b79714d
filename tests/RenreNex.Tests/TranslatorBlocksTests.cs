using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CacheMetricExpressions;
using ModelGraph;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Xunit;
using MapTransact = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace RenreNex.Tests
{
	/// <summary>
	/// The translator's discrete-event constructs: the code they generate compiles against the simulation
	/// library and does in a short run what the construct says.
	/// </summary>
	public class TranslatorBlocksTests
	{
		private sealed class Named : ICeilOperator, IRoundOperator, IDivideOperator
		{
			private readonly string name;

			public Named (string name)
			{
				this.name = name;
			}

			public CodeExpression Render (SimulationCodeTypes types) => new CodeVariableReferenceExpression (this.name);
			public CodeExpression Render5 (SimulationCodeTypes types) => new CodeVariableReferenceExpression (this.name);
			public CodeExpression RenderNegated (SimulationCodeTypes types) => new CodeVariableReferenceExpression (this.name);
			public CodeExpression RenderAlt (SimulationCodeTypes types) => new CodeVariableReferenceExpression (this.name);
		}

		private static readonly Specs Specs = new Specs (0.0, 10.0, 0.5, Method.Euler, GeneratorType.SimpleGenerator);

		/// <summary>
		/// Runs three transacts, made at times 1, 2 and 3, through the block and gives what the
		/// probe read at each time one came out.
		/// </summary>
		private static List<Tuple<double, T>> RunThree<T> (Func<Run, Block<MapTransact, MapTransact>> block, Func<Point, T> probe)
		{
			var seen = new List<Tuple<double, T>> ();
			SimulationModule.Run (Specs, new Simulation<Unit> (FuncConvert.FromFunc<Run, Unit> (run => {
				Block<MapTransact, MapTransact> tested = block (run);
				var sink = new Block<MapTransact, Unit> (FuncConvert.FromFunc<Tuple<MapTransact, ProcId, ContParams<Unit>, Point>, Unit> (args => {
					seen.Add (Tuple.Create (args.Item4.Time, probe (args.Item4)));
					return FSharpFunc<Unit, Point>.InvokeFast (args.Item3.Cont, null, args.Item4);
				}));
				GeneratorBlock<MapTransact> generator = GeneratorBlockModule.ByStream0 (StreamModule.Take (3, StreamExtraModule.RandomUniformMap (1.0, 1.0)));
				EventiveModule.RunInStartTime (ProcModule.Run (GeneratorBlockModule.Run (BlockModule.Compose (tested, sink), generator))).Invoke.Invoke (run);
				return null;
			})));
			return seen;
		}

		/// <summary>
		/// Compiles a static Make(parameters) returning the generated expression, and gives the method.
		/// </summary>
		private static MethodInfo Compile (string parameters, CodeExpression body)
		{
			string source =
				"public static class Generated {\n" +
				"  public static object Make(" + parameters + ") {\n" +
				"    return " + Core.CodeGenerator.GenerateExpression (body) + ";\n" +
				"  }\n" +
				"}\n";
			var references = AppDomain.CurrentDomain.GetAssemblies ()
				.Where (a => !a.IsDynamic && a.Location != "")
				.Select (a => MetadataReference.CreateFromFile (a.Location))
				.Concat (new[] {
					MetadataReference.CreateFromFile (typeof (Queue).Assembly.Location),
					MetadataReference.CreateFromFile (typeof (Unit).Assembly.Location)
				});
			var compilation = CSharpCompilation.Create ("Generated" + Guid.NewGuid ().ToString ("N"),
				new[] { CSharpSyntaxTree.ParseText (source) }, references,
				new CSharpCompilationOptions (OutputKind.DynamicallyLinkedLibrary));
			using (var stream = new MemoryStream ()) {
				var result = compilation.Emit (stream);
				Assert.True (result.Success, string.Join ("\n", result.Diagnostics.Where (d => d.Severity == DiagnosticSeverity.Error)));
				return Assembly.Load (stream.ToArray ()).GetType ("Generated").GetMethod ("Make");
			}
		}

		/// <summary>
		/// Block.queue(q, n): three transacts arrive at times 1, 2 and 3 and go through the block;
		/// each is enqueued with the increment and passes on at its own time, so the queue's content
		/// and enqueue count grow by the increment with every transact.
		/// </summary>
		[Fact]
		public void QueueBlockEnqueuesEachTransactAndPassesItOn ()
		{
			var types = new SimulationCodeTypes ();
			MethodInfo make = Compile ("System.Lazy<Simulation.Qualeto.Blocks.Queue> queue, int increment",
				global::App.Blocks.QueueBlockTemplate.Create (types, new Named ("queue"), new Named ("increment")));

			Queue queue = null;
			var seen = RunThree (run => {
				queue = EventiveModule.RunInStartTime (QueueModule.Create ()).Invoke.Invoke (run);
				return (Block<MapTransact, MapTransact>) make.Invoke (null, new object[] { new Lazy<Queue> (() => queue), 2 });
			}, point => Tuple.Create (QueueModule.Content (queue).Invoke.Invoke (point), QueueModule.EnqueueCount (queue).Invoke.Invoke (point)));

			Assert.Equal (new[] { 1.0, 2.0, 3.0 }, seen.Select (s => s.Item1));
			Assert.Equal (new[] { 2, 4, 6 }, seen.Select (s => s.Item2.Item1));
			Assert.Equal (new[] { 2, 4, 6 }, seen.Select (s => s.Item2.Item2));
		}

		/// <summary>
		/// Block.seize(f), a hold of 2.5 and Block.release(f): three transacts come at 1, 2 and 3;
		/// each waits until the one before has released the facility, so they leave at 3.5, 6 and
		/// 8.5, and the facility has been captured once by each.
		/// </summary>
		[Fact]
		public void SeizeAndReleaseLetOneTransactAtATimeHoldTheFacility ()
		{
			var types = new SimulationCodeTypes ();
			var facility = new Named ("facility");
			MethodInfo make = Compile ("System.Lazy<Simulation.Qualeto.Blocks.Facility<Microsoft.FSharp.Collections.FSharpMap<string, object>>> facility",
				new CodeArrayCreateExpression (typeof (object),
					CacheHoldingMetrics.SeizeResourceGenerator.GenerateSeize (types, facility),
					CacheHoldingMetrics.ReleaseResourceGenerator.GenerateRelease (types, facility)));

			Facility<FSharpMap<string, object>> created = null;
			var seen = RunThree (run => {
				created = EventiveModule.RunInStartTime (FacilityModule.Create<FSharpMap<string, object>> ()).Invoke.Invoke (run);
				var blocks = (object[]) make.Invoke (null, new object[] { new Lazy<Facility<FSharpMap<string, object>>> (() => created) });
				var hold = BlockModule.ArrCDelegateTimePoint<MapTransact, MapTransact> ((transact, time, point) =>
					ProcWorkflow.proc.Combine (ProcModule.Hold (2.5), ProcWorkflow.proc.Return (transact)));
				return BlockModule.Compose (BlockModule.Compose ((Block<MapTransact, MapTransact>) blocks[0], hold), (Block<MapTransact, MapTransact>) blocks[1]);
			}, point => FacilityModule.CaptureCount (created).Invoke.Invoke (point));

			Assert.Equal (new[] { 3.5, 6.0, 8.5 }, seen.Select (s => s.Item1));
			Assert.Equal (3, seen.Last ().Item2);
		}

		/// <summary>
		/// An assignment of a non-scalar expression (empty statistics) is typed as an error, as
		/// its strict check rejects it.
		/// </summary>
		[Fact]
		public void AssignmentOfNonScalarExpressionIsTypedAsError ()
		{
			var node = new global::App.Translation.AssignmentNode ("x", new global::App.Evaluation.EmptyValueTerm ());
			Assert.Same (global::CodeDomAdapters.CounterDefaults.Error, node.ToDescriptor ().Options ());
			Assert.Throws<InvalidTermException> (() => node.ToReference ());
		}
	}
}
