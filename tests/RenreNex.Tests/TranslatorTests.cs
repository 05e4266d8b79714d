using System;
using System.CodeDom;
using System.IO;
using System.Linq;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using Core2;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace RenreNex.Tests
{
	/// <summary>
	/// 015's code builders write parts of the model code that ModelCompiler compiles against the
	/// simulation library; what they emit by name must exist there.
	/// </summary>
	public class TranslatorTests
	{
		private sealed class StorageField : ValueWrapper
		{
			public CodeExpression GetBoxedExpression (SimulationCodeTypes types)
			{
				return new CodeVariableReferenceExpression ("storage");
			}
		}

		private sealed class Count : IRoundOperator
		{
			public CodeExpression Render5 (SimulationCodeTypes types) => new CodePrimitiveExpression (1.0);
			public CodeExpression RenderNegated (SimulationCodeTypes types) => new CodePrimitiveExpression (1);
			public CodeExpression RenderAlt (SimulationCodeTypes types) => new CodePrimitiveExpression (1);
		}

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
			string source =
				"using Block = Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Microsoft.FSharp.Core.Unit>;\n" +
				"using Generator = Simulation.Qualeto.Blocks.GeneratorBlock<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;\n" +
				"static class Generated {\n" +
				"  static object Make(System.Lazy<Simulation.Qualeto.Blocks.Storage> storage, Generator generator, Block block) {\n" +
				"    return " + body + ";\n" +
				"  }\n" +
				"}\n";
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
			return compilation.GetDiagnostics ()
				.Where (d => d.Severity == DiagnosticSeverity.Error)
				.Select (d => d.ToString ()).ToArray ();
		}

		[Fact]
		public void LeaveDelegateCompilesAgainstTheSimulationLibrary ()
		{
			var types = new SimulationCodeTypes ();
			CodeExpression leave = LeaveDelegateBuilder.BuildLeaveDelegate (types, new StorageField (), new Count ());
			string code = Core.CodeGenerator.GenerateExpression (leave);

			Assert.Contains ("Leave", code);
			Assert.Empty (Compile (code));
		}

		[Fact]
		public void GeneratorRunAtStartTimeCompilesAgainstTheSimulationLibrary ()
		{
			var types = new SimulationCodeTypes ();
			CodeExpression run = RunInStartTimeGenerator.GenerateRunInStart (types, new Named ("generator"), new Named ("block"));
			string code = Core.CodeGenerator.GenerateExpression (run);

			Assert.Contains ("RunInStartTime", code);
			Assert.Empty (Compile (code));
		}
	}
}
