/*
 * Checks translator output against the simulation library in two ways: CodeDom expressions from
 * the code builders are rendered to C# and compiled with Roslyn inside a wrapper method, and small
 * model domains go through CacheModelFactory and ModelCompiler and are then run. SmallModels
 * builds a domain with the built-in units and the model's own equations, runs a compiled model
 * from 0 to 10 with step 0.5, and reads unit values back by reflection from the iterator. Small
 * operator classes render constants or variable references that match the wrapper's parameter
 * names. The decay model and a pair of coupled units are checked against Euler steps computed in
 * the test.
 */
using System;
using System.CodeDom;
using System.IO;
using System.Linq;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using ModelGraph;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using RenreNex.Lang.Simulations;
using Xunit;

namespace RenreNex.Tests
{
	/// <summary>
	/// The translator's code builders write parts of the model code that ModelCompiler compiles against the
	/// simulation library; what they emit by name must exist there.
	/// </summary>
	public class TranslatorTests
	{
		/// <summary>
		/// Renders the boxed value as a reference to the storage parameter of Make, so the
		/// generated Leave call binds to the Lazy&lt;Storage&gt; declared there.
		/// </summary>
		private sealed class StorageField : ValueWrapper
		{
			public CodeExpression GetBoxedExpression (SimulationCodeTypes types)
			{
				return new CodeVariableReferenceExpression ("storage");
			}
		}

		/// <summary>
		/// Render5 gives the double 1.0 and the other two the int 1; the compile check shows
		/// whether these literal types fit where the builder puts them.
		/// </summary>
		private sealed class Count : IRoundOperator
		{
			public CodeExpression Render5 (SimulationCodeTypes types) => new CodePrimitiveExpression (1.0);
			public CodeExpression RenderNegated (SimulationCodeTypes types) => new CodePrimitiveExpression (1);
			public CodeExpression RenderAlt (SimulationCodeTypes types) => new CodePrimitiveExpression (1);
		}

		/// <summary>
		/// Renders a reference to the given name; the tests pass "generator" and "block", which
		/// match Make's parameters.
		/// </summary>
		private sealed class Named : ISubtractOperator, IModuloOperator
		{
			private readonly string name;

			public Named (string name)
			{
				this.name = name;
			}

			public CodeExpression Render (SimulationCodeTypes types) => new CodeVariableReferenceExpression (this.name);
		}

		private static string[] Compile (string body)
		{
			// Make declares storage, generator and block, the names the renderers emit, and the
			// Block and Generator aliases give them the library's transact-map types; the body is
			// returned directly, so it must be a single expression.
			string source =
				"using Block = Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>;\n" +
				"using Generator = Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;\n" +
				"static class Generated {\n" +
				"  static object Make(System.Lazy<Simulation.Qualeto.Blocks.Storage> storage, Generator generator, Block block) {\n" +
				"    return " + body + ";\n" +
				"  }\n" +
				"}\n";
			// Every loaded assembly that has a file on disk, plus the assemblies of Storage and
			// Unit named outright so they are referenced.
			var references = AppDomain.CurrentDomain.GetAssemblies ()
				.Where (a => !a.IsDynamic && a.Location != "")
				.Select (a => MetadataReference.CreateFromFile (a.Location))
				.Concat (new[] {
					MetadataReference.CreateFromFile (typeof (Simulation.Qualeto.Blocks.Storage).Assembly.Location),
					MetadataReference.CreateFromFile (typeof (Microsoft.FSharp.Core.Unit).Assembly.Location)
				});
			var compilation = CSharpCompilation.Create ("Generated",
				new[] { CSharpSyntaxTree.ParseText (source) }, references,
				new CSharpCompilationOptions (OutputKind.DynamicallyLinkedLibrary));
			// The code is only compiled, not emitted; the result is the error diagnostics as text,
			// empty when the code compiles, with warnings left out.
			return compilation.GetDiagnostics ()
				.Where (d => d.Severity == DiagnosticSeverity.Error)
				.Select (d => d.ToString ()).ToArray ();
		}

		[Fact]
		public void LeaveDelegateCompilesAgainstTheSimulationLibrary ()
		{
			var types = new SimulationCodeTypes ();
			// Uses the storage reference and the constant counts above; the rendered text must
			// name Leave and compile.
			CodeExpression leave = LeaveDelegateBuilder.BuildLeaveDelegate (types, new StorageField (), new Count ());
			string code = Core.CodeGenerator.GenerateExpression (leave);

			Assert.Contains ("Leave", code);
			Assert.Empty (Compile (code));
		}

		[Fact]
		public void GeneratorRunAtStartTimeCompilesAgainstTheSimulationLibrary ()
		{
			var types = new SimulationCodeTypes ();
			// The generator and the block render as Make's generator and block parameters.
			CodeExpression run = RunInStartTimeGenerator.GenerateRunInStart (types, new Named ("generator"), new Named ("block"));
			string code = Core.CodeGenerator.GenerateExpression (run);

			Assert.Contains ("RunInStartTime", code);
			Assert.Empty (Compile (code));
		}
	}

	/// <summary>
	/// Small models built on a model domain as the model source holds it: the built-in start and
	/// stop times, time, step and run count, then the model's own units.
	/// </summary>
	internal static class SmallModels
	{
		public static global::App.Expressions.Domain Create (Action<ITermCollection> equations)
		{
			// A new modeling system's opened view; its closed view holds the built-in units, which
			// are found by their resource names and given values before the equations callback
			// adds the model's own.
			var domain = new global::App.Expressions.ModelingSystem ().GetOpenedView ();
			ITermCollection units = domain.GetClosedView ().Children ();
			// The values 0, 10 and 0.5 match the start, stop and step that Run gives the library.
			Define (units, ModelGraph.ResourceStrings.FirstString, Status.Value1, 0d);
			Define (units, ModelGraph.ResourceStrings.SecondString, Status.Value1, 10d);
			Define (units, ModelGraph.ResourceStrings.ThirdString, Status.Value4, new ComputeNodes.TimeBlock ());
			Define (units, ModelGraph.ResourceStrings.FourthString, Status.Value1, 0.5);
			Define (units, ModelGraph.ResourceStrings.SeventhString, Status.Value1, 1);
			equations (units);
			return domain;
		}

		/// <summary>Give the named unit its level and equation.</summary>
		public static DataUnit Define (ITermCollection units, string name, Status level, CodeDomAdapters.CodeGenerator equation)
		{
			// The unit comes from the domain's own collection, so it is changed in place and
			// returned for Keep or for reading values later.
			DataUnit unit = units.Find (name);
			unit.SetCategory (level);
			unit.SetValue (equation);
			return unit;
		}

		public static DataUnit Define (ITermCollection units, string name, Status level, CodeDomAdapters.Expression equation)
		{
			// Converts the expression and defers to the overload above.
			return Define (units, name, level, (CodeDomAdapters.CodeGenerator)equation);
		}

		/// <summary>Keep the unit in the model's code even when no other unit reads it.</summary>
		public static DataUnit Keep (DataUnit unit)
		{
			var priority = unit.GetPriority ();
			// Raises the priority by one from its current value.
			unit.SetPriority (++priority);
			return unit;
		}

		/// <summary>
		/// Run the compiled model from 0 to 10 with step 0.5 in the simulation library and return
		/// its iterator as it is at the stop time.
		/// </summary>
		public static SimulationIterator Run (SimulationModel model, SimulationMethod method)
		{
			var context = new SimulationContext ();
			context.Method = method;
			context.StartTime = 0;
			context.StopTime = 10;
			context.DTime = 0.5;
			// The library method and generator type are read from the context after Method is set.
			var specs = new Simulation.Qualeto.Specs (0, 10, 0.5, context.QualetoMethod, context.QualetoGeneratorType);
			SimulationIterator iterator = null;
			var simulation = new Simulation.Qualeto.Simulation<Simulation.Qualeto.Results.ResultSet> (
				Microsoft.FSharp.Core.FuncConvert.FromFunc<Simulation.Qualeto.Run, Simulation.Qualeto.Results.ResultSet> (run => {
					// The iterator is captured so that it can be returned once
					// SimulationModule.Run finishes; the simulation's value is the result set
					// built from it.
					iterator = model.Simulate (new SimulationRun (context, run, 0, 1));
					return SimulationIterators.SimulationResults (iterator).Invoke.Invoke (run);
				}));
			Simulation.Qualeto.SimulationModule.Run (specs, simulation);
			return iterator;
		}

		/// <summary>The unit's value in the iterator: the field that its code form declares.</summary>
		public static double Value (SimulationIterator iterator, DataUnit unit)
		{
			// The field is named var followed by the unit id; for a unit without such a field
			// GetField returns null and the next line throws, so the tests Keep the units they
			// read.
			var field = iterator.GetType ().GetField ("var" + unit.GetId (),
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			return Convert.ToDouble (field.GetValue (iterator));
		}
	}

	/// <summary>
	/// The translator pipeline: a model domain through CacheModelFactory to a compile unit that
	/// ModelCompiler compiles and that runs on the simulation library.
	/// </summary>
	public class TranslatorPipelineTests
	{
		private sealed class DecayModel
		{
			/// <summary>
			/// Keeps the source with the units whose values the tests read back.
			/// </summary>
			public ModelSource Source;
			public DataUnit A, F, S;
		}

		/// <summary>
		/// A stock s (starting at 100) drained by the flow f = a * s / 20 with the parameter a = 2:
		/// s' = -s / 10.
		/// </summary>
		private static DecayModel Decay ()
		{
			DataUnit a = null, f = null, s = null;
			var domain = SmallModels.Create (units => {
				a = SmallModels.Keep (SmallModels.Define (units, "a", Status.Value2, 2d));
				s = SmallModels.Keep (SmallModels.Define (units, "s", Status.Value4,
					CodeDomAdapters.Expression.Power (-CodeDomAdapters.Expression.Reference ("f"), 100d)));
				f = SmallModels.Keep (SmallModels.Define (units, "f", Status.Value4,
					CodeDomAdapters.Expression.Reference ("a") * CodeDomAdapters.Expression.Reference ("s") / 20d));
			});
			return new DecayModel { Source = new ModelSource (domain), A = a, F = f, S = s };
		}

		[Fact]
		public void CreateModelGivesTheModelClassAndItsThreeIterators ()
		{
			ModelSource source = Decay ().Source;

			// Before CreateModel the domain reports a model and no model names.
			Assert.True (Core.CacheModelFactory.HasModel (source.Domain));
			Assert.Empty (Core.CacheModelFactory.GetModelNames (source.Domain));
			// The model class comes first, then one process type per method, each named from
			// "Decay".
			CodeCompileUnit unit = Core.CacheModelFactory.CreateModel (source.Domain, "Decay");
			CodeNamespace ns = unit.Namespaces [0];
			Assert.Equal (new[] { "Decay", "DecayEulerProcess", "DecayRK2Process", "DecayRK4Process" },
				ns.Types.Cast<CodeTypeDeclaration> ().Select (t => t.Name).ToArray ());
		}

		[Fact]
		public void StockFlowAndParameterRunToTheirValuesWithEuler ()
		{
			DecayModel decay = Decay ();
			ModelSource source = decay.Source;
			// The source must be resolved and free of errors before it is compiled.
			Assert.True (source.IsResolved);
			Assert.Empty (source.Errors);

			using (SimulationModel model = ModelHosting.ModelCompiler.Compile (source, Path.Combine (Path.GetTempPath (), "decay.model"))) {
				// The first parameter is a, with value 2.
				Assert.Equal (2d, ((RenreNex.Lang.Simulations.Parameters.DoubleParameter)model.Parameters [0]).Number);
				SimulationIterator iterator = SmallModels.Run (model, SimulationMethod.Euler);

				// 20 steps of s -= 0.5 * s / 10.
				double expected = 100 * Math.Pow (0.95, 20);
				// Checked to nine decimal places: 0.95^20 is about 0.3585, so s is about 35.85 and
				// f, which is s / 10, about 3.585.
				Assert.Equal (expected, SmallModels.Value (iterator, decay.S), 9);
				Assert.Equal (expected / 10, SmallModels.Value (iterator, decay.F), 9);
				// a does not change during the run.
				Assert.Equal (2d, SmallModels.Value (iterator, decay.A));
			}
		}

		[Fact]
		public void UnitsDefinedBeforeTheirInputsAreComputedAfterThem ()
		{
			// x' = -y / 10, y' = x / 10 from (1, 0), and k = g + h, each unit defined before the
			// units it reads.
			DataUnit x = null, y = null, k = null;
			var domain = SmallModels.Create (units => {
				// k is defined before g and h, and y before g, so the translator must order the
				// computation by what each unit reads.
				k = SmallModels.Keep (SmallModels.Define (units, "k", Status.Value4,
					CodeDomAdapters.Expression.Reference ("g") + CodeDomAdapters.Expression.Reference ("h")));
				SmallModels.Define (units, "g", Status.Value4, CodeDomAdapters.Expression.Reference ("x") / 10d);
				SmallModels.Define (units, "h", Status.Value4, CodeDomAdapters.Expression.Reference ("y") / 10d);
				y = SmallModels.Keep (SmallModels.Define (units, "y", Status.Value4,
					CodeDomAdapters.Expression.Power (CodeDomAdapters.Expression.Reference ("g"), 0d)));
				x = SmallModels.Keep (SmallModels.Define (units, "x", Status.Value4,
					CodeDomAdapters.Expression.Power (-CodeDomAdapters.Expression.Reference ("h"), 1d)));
			});

			using (SimulationModel model = ModelHosting.ModelCompiler.Compile (new ModelSource (domain), Path.Combine (Path.GetTempPath (), "turn.model"))) {
				SimulationIterator iterator = SmallModels.Run (model, SimulationMethod.Euler);

				// Both new values are computed from the old ones before either is stored: (1, 0)
				// becomes (1, 0.05), then (0.9975, 0.1).
				double ex = 1, ey = 0;
				for (int i = 0; i < 20; i++) {
					double nx = ex - 0.5 * ey / 10, ny = ey + 0.5 * ex / 10;
					ex = nx;
					ey = ny;
				}
				Assert.Equal (ex, SmallModels.Value (iterator, x), 9);
				Assert.Equal (ey, SmallModels.Value (iterator, y), 9);
				// k = g + h = x / 10 + y / 10 at the stop time.
				Assert.Equal ((ex + ey) / 10, SmallModels.Value (iterator, k), 9);
			}
		}

		[Fact]
		public void BlockTransferToTerminateCompilesToTheLibrarysTransfer ()
		{
			// A single kept unit whose equation is Zeta of Empty; the checks below show that it
			// becomes the library's Blocks.Transfer and BlockModule.Terminate.
			var domain = SmallModels.Create (units =>
				SmallModels.Keep (SmallModels.Define (units, "b", Status.Value4,
					CodeDomAdapters.Expression.Zeta (CodeDomAdapters.Expression.Empty))));
			var source = new ModelSource (domain);
			var code = new StringWriter ();
			// The model is created without a name and rendered to C# text for the checks that
			// follow.
			new Microsoft.CSharp.CSharpCodeProvider ().GenerateCodeFromCompileUnit (
				Core.CacheModelFactory.CreateModel (domain), code, new System.CodeDom.Compiler.CodeGeneratorOptions ());

			Assert.Contains ("Blocks.Transfer<", code.ToString ());
			Assert.Contains ("BlockModule.Terminate<", code.ToString ());
			// The model compiles and runs to the stop time, giving a non-null iterator.
			using (SimulationModel model = ModelHosting.ModelCompiler.Compile (source, Path.Combine (Path.GetTempPath (), "transfer.model"))) {
				Assert.NotNull (SmallModels.Run (model, SimulationMethod.Euler));
			}
		}
	}
}
