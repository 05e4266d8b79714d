using System.CodeDom;

using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using Model;

using RenreNex.Lang.Simulations.Generators;

namespace App.Generators
{
	/// <summary>
	/// Provides an implementation of translating the ExponentialGenerator class for variables.
	/// </summary>
	public class ExponentialSampleCodeBuilder: CodeGenBase
	{
		/// <summary>
		/// Translate the reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateExponentialSampleExpression(SimulationCodeTypes rootContext, DataUnit term)
		{
			// This and the reference methods below only read fields declared by
			// AddExponentialSampleMember; they do not create any generator code.
			return VariableFieldGenerator.GetVarReference(rootContext, term);
		}

		/// <summary>
		/// Translate the reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateExponentialSampleExpression(SimulationCodeTypes rootContext, CodeExpression[] specialArgs, DataUnit term)
		{
			return VariableFieldGenerator.GetIndexedVarReference(rootContext, specialArgs, term);
		}

		/// <summary>
		/// Translate the wrapped reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateExponentialSampleValue(SimulationCodeTypes rootContext, DataUnit term)
		{
			return VariableFieldGenerator.GetWrappedVarReference(rootContext, term);
		}

		/// <summary>
		/// Translate the wrapped reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateExponentialSampleValue(SimulationCodeTypes rootContext, CodeExpression[] specialArgs, DataUnit term)
		{
			return VariableFieldGenerator.GetWrappedIndexedVarReference(rootContext, specialArgs, term);
		}

		/// <summary>
		/// Translate the scaled reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateExponentialSampleSeed(SimulationCodeTypes rootContext, DataUnit term)
		{
			return VariableFieldGenerator.GetScaledVarReference(rootContext, term);
		}

		/// <summary>
		/// Translate the scaled reference to the generated variable.
		/// </summary>
		public static CodeExpression CreateExponentialSampleSeed(SimulationCodeTypes rootContext, CodeExpression[] specialArgs, DataUnit term)
		{
			return VariableFieldGenerator.GetScaledIndexedVarReference(rootContext, specialArgs, term);
		}

		/// <summary>
		/// Translate the reference to the generator.
		/// </summary>
		public static CodeExpression CreateExponentialSampleStep(SimulationCodeTypes rootContext, DataUnit term)
		{
			return VariableFieldGenerator.GetGenReference(rootContext, term);
		}

		/// <summary>
		/// Translate the reference to the generator.
		/// </summary>
		public static CodeExpression CreateExponentialSampleStep(SimulationCodeTypes rootContext, CodeExpression[] specialArgs, DataUnit term)
		{
			return VariableFieldGenerator.GetIndexedGenReference(rootContext, specialArgs, term);
		}

		/// <summary>
		/// Translate the types and member declarations along with other things for the specified constructor call.
		/// </summary>
		public static void AddExponentialSampleMember(
			CodeTypeMemberCollection dataCodeTypeMembers,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression rate,
			Expression extra)
		{
			// The extra expression is stored in the builder, but BuildVarValue uses only the rate.
			VariableFieldGenerator.AddVarAndGenFields(
				dataCodeTypeMembers,
				rootContext,
				run,
				term,
				new ExponentialSampleNextCodeBuilder(term, rate, extra));
		}

		/// <summary>
		/// Translate the types and statements along with other things for the specified constructor call.
		/// </summary>
		public static void AddExponentialSampleStatement(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression rate,
			Expression extra)
		{
			// Pairs with AddExponentialSampleMember for the same term; the assignments target the
			// fields declared there.
			VariableFieldGenerator.AddVarAndGenAssignments(
				dataCodeStatements,
				rootContext,
				run,
				term,
				new ExponentialSampleNextCodeBuilder(term, rate, extra));
		}

		/// <summary>
		/// Translate the type-specific statements along with other things for the specified constructor call.
		/// </summary>
		public static void AddExponentialSampleStatementAt(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			int ports,
			DataUnit term,
			Expression rate,
			Expression extra)
		{
			// The port count is passed through along with the builder.
			VariableFieldGenerator.AddVarAndGenAssignmentsAtZero(
				dataCodeStatements,
				rootContext,
				run,
				ports,
				term,
				new ExponentialSampleNextCodeBuilder(term, rate, extra));
		}

		/// <summary>
		/// Translate the statements for the specified constructor call.
		/// </summary>
		public static void AddExponentialSampleStatementPlain(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression rate,
			Expression extra)
		{
			// The rate and extra arguments are ignored; only the term is passed on.
			VariableFieldGenerator.AddUnsupportedVarStatement(
				dataCodeStatements,
				rootContext,
				run,
				term);
		}

		/// <summary>
		/// Translate the update statements for the specified constructor call.
		/// </summary>
		public static void AddExponentialSampleStatementAlt(
			CodeStatementCollection dataCodeStatements,
			SimulationCodeTypes rootContext,
			CodeGenOptions run,
			DataUnit term,
			Expression rate,
			Expression extra)
		{
			// The update depends only on the term.
			VariableFieldGenerator.AddVarUpdate(
				dataCodeStatements,
				rootContext,
				run,
				term);
		}

		/// <summary>
		/// Builds the code that creates and calls the ExponentialGenerator instance.
		/// </summary>
		public class ExponentialSampleNextCodeBuilder: VariableFieldGenerator.VariableFieldSource
		{
			private DataUnit term;
			private Expression rate;
			private Expression extra;

			public ExponentialSampleNextCodeBuilder(DataUnit term, Expression rate, Expression extra)
			{
				this.term = term;
				this.rate = rate;
				this.extra = extra;
			}

			public override CodeTypeReference GetVarDeclaredType()
			{
				// Must match the type created in GetVarInitialValue.
				return new CodeTypeReference(typeof(ExponentialGenerator));
			}

			public override CodeExpression GetVarInitialValue()
			{
				// A run0 parameter must be in scope in the generated code.
				CodeExpression runExpr = new CodeArgumentReferenceExpression("run0");
				return new CodeObjectCreateExpression(typeof(ExponentialGenerator), runExpr);
			}

			public override CodeExpression BuildVarValue(SimulationCodeTypes rootContext)
			{
				// A null index node selects the plain path; a non-null one indexes both the
				// generator and the rate with the same parameters.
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
				CodeExpression rateExpr =
					node != null
						? ((IRoundOperator)rate.CreateIndexedExpression(rootContext, specialArgs)).Render5(rootContext)
						: ((IRoundOperator)rate.CreateExpression(rootContext)).Render5(rootContext);
				// Next gets only the rate, so the stored extra expression never reaches the
				// generated call.
				return new CodeMethodInvokeExpression(genExpr, "Next", rateExpr);
			}
		}
	}
}
