using System.CodeDom;

using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using Model;

using RenreNex.Lang.Simulations.Generators;

namespace App.Generators
{
	/// <summary>
	/// Provides an implementation of translating the ExponentialGenerator class.
	/// </summary>
	public class ExponentialCodeBuilder: CodeGenBase
	{
		/// <summary>
		/// Translate the primary value for the specified constructor call.
		/// </summary>
		public static CodeExpression CreateExponentialExpression(SimulationCodeTypes rootContext, DataUnit term, Expression rate)
		{
			// A new source builder is made on each call; it keeps only the term and rate, so
			// separate instances yield the same code.
			return IndexedFieldGenerator.GetPrimaryValueExpression(
				rootContext,
				term,
				new ExponentialNextCodeBuilder(term, rate));
		}

		/// <summary>
		/// Translate the secondary value for the specified constructor call.
		/// </summary>
		public static CodeExpression CreateExponentialValueExpression(SimulationCodeTypes rootContext, DataUnit term, Expression rate)
		{
			return IndexedFieldGenerator.GetSecondaryValueExpression(
				rootContext,
				term,
				new ExponentialNextCodeBuilder(term, rate));
		}

		/// <summary>
		/// Translate the tertiary value for the specified constructor call.
		/// </summary>
		public static CodeExpression CreateExponentialSeedExpression(SimulationCodeTypes rootContext, DataUnit term, Expression rate)
		{
			return IndexedFieldGenerator.GetTertiaryValueExpression(
				rootContext,
				term,
				new ExponentialNextCodeBuilder(term, rate));
		}

		/// <summary>
		/// Translate the reference to the generated field.
		/// </summary>
		public static CodeExpression CreateExponentialExpression(SimulationCodeTypes rootContext, DataUnit term)
		{
			// Takes no rate because it only refers to a field already declared, without building
			// the generator call.
			return IndexedFieldGenerator.GetIndexlessFieldReference(rootContext, term);
		}

		/// <summary>
		/// Translate the reference to the generated field.
		/// </summary>
		public static CodeExpression CreateExponentialExpression(SimulationCodeTypes rootContext, CodeExpression[] specialArgs, DataUnit term)
		{
			return IndexedFieldGenerator.GetIndexedFieldReference(rootContext, specialArgs, term);
		}

		/// <summary>
		/// Translate the types and member declarations along with other things for the specified constructor call.
		/// </summary>
		public static void AddExponentialGeneratorMember(
			CodeTypeMemberCollection dataCodeTypeMembers,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression rate)
		{
			// Declares the single field for the term; the builder supplies its type, initializer
			// and per-step value.
			IndexedFieldGenerator.AddGeneratedField(
				dataCodeTypeMembers,
				rootContext,
				run,
				term,
				new ExponentialNextCodeBuilder(term, rate));
		}

		/// <summary>
		/// Translate the types and statements along with other things for the specified constructor call.
		/// </summary>
		public static void AddExponentialGeneratorStatement(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression rate)
		{
			// Must be paired with AddExponentialGeneratorMember for the same term, since the
			// assignment targets the field declared there.
			IndexedFieldGenerator.AddFieldAssignment(
				dataCodeStatements,
				rootContext,
				run,
				term,
				new ExponentialNextCodeBuilder(term, rate));
		}

		/// <summary>
		/// Translate the type-specific statements along with other things for the specified constructor call.
		/// </summary>
		public static void AddExponentialGeneratorStatementAt(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			int ports,
			DataUnit term,
			Expression rate)
		{
			// The port count is passed through to the assignment generator.
			IndexedFieldGenerator.AddFieldAssignmentAtZero(
				dataCodeStatements,
				rootContext,
				run,
				ports,
				term,
				new ExponentialNextCodeBuilder(term, rate));
		}

		/// <summary>
		/// Translate the statements for the specified constructor call.
		/// </summary>
		public static void AddExponentialStatementPlain(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression rate)
		{
			// The rate is ignored; only the term is passed on.
			IndexedFieldGenerator.AddUnsupportedStatement(
				dataCodeStatements,
				rootContext,
				run,
				term);
		}

		/// <summary>
		/// Translate the update statements for the specified constructor call.
		/// </summary>
		public static void AddExponentialStatementAlt(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression rate)
		{
			// The update is driven by the term alone; the rate is not used.
			IndexedFieldGenerator.AddFieldUpdate(
				dataCodeStatements,
				rootContext,
				run,
				term);
		}

		/// <summary>
		/// Builds the code that creates and calls the ExponentialGenerator instance.
		/// </summary>
		public class ExponentialNextCodeBuilder: IndexedFieldGenerator.IndexedFieldSource
		{
			private DataUnit term;
			private Expression rate;

			public ExponentialNextCodeBuilder(DataUnit term, Expression rate)
			{
				this.term = term;
				this.rate = rate;
			}

			public override CodeTypeReference GetDeclaredType()
			{
				// Must match the type created in GetInitialValue.
				return new CodeTypeReference(typeof(ExponentialGenerator));
			}

			public override CodeExpression GetInitialValue()
			{
				// The generated initializer depends on a run0 parameter being in scope in the
				// emitted code.
				CodeExpression runExpr = new CodeArgumentReferenceExpression("run0");
				return new CodeObjectCreateExpression(typeof(ExponentialGenerator), runExpr);
			}

			public override CodeExpression BuildValue(SimulationCodeTypes rootContext)
			{
				// A null index node means the term is not indexed, and both the generator
				// reference and the rate follow that choice.
				IExpressionNode node = term.GetContext().GetLayer();
				CodeExpression[] specialArgs = node != null ? node.Parameters() : null;
				CodeExpression genExpr =
					new CodeFieldReferenceExpression(
						new CodeThisReferenceExpression(),
						"gen" + term.GetId().ToString());
				if (node != null)
				{
					genExpr = node.RenderWithArgs(rootContext, specialArgs, genExpr);
				}
				// The rate is rendered with Render5; the cast throws InvalidCastException if the
				// expression does not implement IRoundOperator.
				CodeExpression rateExpr =
					node != null
						? ((IRoundOperator)rate.CreateIndexedExpression(rootContext, specialArgs)).Render5(rootContext)
						: ((IRoundOperator)rate.CreateExpression(rootContext)).Render5(rootContext);
				return new CodeMethodInvokeExpression(genExpr, "Next", rateExpr);
			}
		}
	}
}
