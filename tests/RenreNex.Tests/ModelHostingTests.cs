/*
 * Builds small models whose equations fail name lookup, typing or ordering checks, and checks that
 * ModelSource lists each reason in Errors and that ModelCompiler.Compile then throws. One model
 * that resolves is compiled and run for contrast. Every model goes through the Model helper, which
 * runs the test's definitions and then keeps the unit named f.
 */
using System;
using System.IO;
using CodeDomAdapters;
using ModelGraph;
using ModelHosting;
using RenreNex.Lang.Simulations;
using Xunit;

namespace RenreNex.Tests
{
	/// <summary>
	/// The model source and compiler (ModelHosting) on models that cannot be compiled: the reasons are named,
	/// and ModelCompiler stops with SimulationModelException before any code is made.
	/// </summary>
	public class ModelHostingTests
	{
		/// <summary>
		/// One temporary project path shared by every test; Compile receives it alongside the
		/// source.
		/// </summary>
		private static readonly string ProjectFile = Path.Combine (Path.GetTempPath (), "model.model");

		/// <summary>
		/// The test's definitions run first and only then is f kept, so each callback must define a
		/// unit named f.
		/// </summary>
		private static ModelSource Model (Action<ITermCollection> equations)
		{
			return new ModelSource (SmallModels.Create (units => {
				equations (units);
				SmallModels.Keep (units.Find ("f"));
			}));
		}

		[Fact]
		public void UndefinedNameIsNamedAndTheModelDoesNotCompile ()
		{
			ModelSource source = Model (units =>
				SmallModels.Define (units, "f", Status.Value4, Expression.Reference ("zzz") * 2d));

			Assert.False (source.IsResolved);
			// Exactly one error, reported under the unresolved name zzz rather than under the unit
			// f that uses it.
			Assert.Equal (new[] { "zzz: the name is not defined" }, source.Errors);
			var e = Assert.Throws<SimulationModelException> (() => ModelCompiler.Compile (source, ProjectFile));
			Assert.Contains ("zzz: the name is not defined", e.Message);
		}

		[Fact]
		public void TypeErrorGivesTheTermsMessage ()
		{
			ModelSource source = Model (units => {
				SmallModels.Define (units, "a", Status.Value2, Expression.LiftString ("x"));
				SmallModels.Define (units, "f", Status.Value4, Expression.Reference ("a") * 2d);
			});

			// The error is filed under f, whose product has a text operand on its left, not under
			// a, whose own definition is valid.
			Assert.Equal (new[] { "f: The first (left) argument must be a scalar expression" }, source.Errors);
			Assert.Throws<SimulationModelException> (() => ModelCompiler.Compile (source, ProjectFile));
		}

		/// <summary>
		/// An argument of the wrong type inside a block generator, a block chain or an index: the
		/// strict check types the argument strictly too, so the error is the argument's own.
		/// </summary>
		[Theory]
		[InlineData ("GeneratorBlock.byStream(a * 2)")]
		[InlineData ("GeneratorBlock.bySignal(a * 2)")]
		[InlineData ("Block.split(Block.terminate, a * 2)")]
		[InlineData ("[ i | i <- 1..5 ][a * 2]")]
		public void WrongArgumentInsideATermGivesItsOwnMessage (string equation)
		{
			ModelSource source = Model (units => {
				SmallModels.Define (units, "a", Status.Value2, Expression.LiftString ("x"));
				SmallModels.Define (units, "f", Status.Value4, Core.EquationBinder.Bind (Core.EquationParser.Parse (equation)));
			});

			// The unit prefix before the colon is not fixed here, so only the message tail of the
			// single error is matched.
			Assert.EndsWith (": The first (left) argument must be a scalar expression", Assert.Single (source.Errors));
		}

		[Fact]
		public void UnitsThatDependOnEachOtherAreNamed ()
		{
			ModelSource source = Model (units => {
				SmallModels.Define (units, "f", Status.Value4, Expression.Reference ("g") * 2d);
				SmallModels.Define (units, "g", Status.Value4, Expression.Reference ("f") + 1d);
			});

			// A two-unit cycle gives one error per member of the cycle and no other error.
			Assert.Equal (2, source.Errors.Count);
			Assert.Contains ("f: the equation depends on itself", source.Errors);
			Assert.Contains ("g: the equation depends on itself", source.Errors);
			Assert.Throws<SimulationModelException> (() => ModelCompiler.Compile (source, ProjectFile));
		}

		[Fact]
		public void AuxiliaryOfTimeCompilesAndRuns ()
		{
			DataUnit f = null;
			ModelSource source = Model (units =>
				f = SmallModels.Define (units, "f", Status.Value4, Expression.Reference (ModelGraph.ResourceStrings.ThirdString) * 3d));

			Assert.True (source.IsResolved);
			using (SimulationModel model = ModelCompiler.Compile (source, ProjectFile)) {
				// Value reads f after the Euler run; 30 means the referenced value is 10 at that
				// point, since f is that value times 3.
				Assert.Equal (30d, SmallModels.Value (SmallModels.Run (model, SimulationMethod.Euler), f));
			}
		}
	}
}
