using System.CodeDom;

using App.Generators;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
	/// <summary>
	/// Generates the code for a model element whose value is drawn from the normal distribution.
	/// </summary>
	public class NormalParamEmitter : CodeGenBase
	{
		/// <summary>
		/// Returns a reference to the variable of the specified element.
		/// </summary>
		public static CodeExpression CreateExpression(SimulationCodeTypes context, DataUnit unit)
		{
			return VariableFieldGenerator.GetVarReference(context, unit);
		}

		/// <summary>
		/// Returns a reference to the variable of the specified element for the given indices.
		/// </summary>
		public static CodeExpression CreateExpressionWithArgs(SimulationCodeTypes context, CodeExpression[] args, DataUnit unit)
		{
			return VariableFieldGenerator.GetIndexedVarReference(context, args, unit);
		}

		/// <summary>
		/// Returns a wrapped reference to the variable of the specified element.
		/// </summary>
		public static CodeExpression CreateIndexedExpression(SimulationCodeTypes context, DataUnit unit)
		{
			return VariableFieldGenerator.GetWrappedVarReference(context, unit);
		}

		/// <summary>
		/// Returns a wrapped reference to the variable of the specified element for the given indices.
		/// </summary>
		public static CodeExpression CreateIndexedExpressionWithArgs(SimulationCodeTypes context, CodeExpression[] args, DataUnit unit)
		{
			return VariableFieldGenerator.GetWrappedIndexedVarReference(context, args, unit);
		}

		/// <summary>
		/// Returns a scaled reference to the variable of the specified element.
		/// </summary>
		public static CodeExpression CreateSpaceExpression(SimulationCodeTypes context, DataUnit unit)
		{
			return VariableFieldGenerator.GetScaledVarReference(context, unit);
		}

		/// <summary>
		/// Returns a scaled reference to the variable of the specified element for the given indices.
		/// </summary>
		public static CodeExpression CreateSpaceExpressionWithArgs(SimulationCodeTypes context, CodeExpression[] args, DataUnit unit)
		{
			return VariableFieldGenerator.GetScaledIndexedVarReference(context, args, unit);
		}

		/// <summary>
		/// Returns a reference to the generator of the specified element.
		/// </summary>
		public static CodeExpression CreateValueExpression(SimulationCodeTypes context, DataUnit unit)
		{
			return VariableFieldGenerator.GetGenReference(context, unit);
		}

		/// <summary>
		/// Returns a reference to the generator of the specified element for the given indices.
		/// </summary>
		public static CodeExpression CreateValueExpressionWithArgs(SimulationCodeTypes context, CodeExpression[] args, DataUnit unit)
		{
			return VariableFieldGenerator.GetIndexedGenReference(context, args, unit);
		}

		/// <summary>
		/// Adds the variable and generator fields of the specified element.
		/// </summary>
		public static void AddGeneratorMembers(CodeTypeMemberCollection members, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression mu, Expression sigma, Expression extra)
		{
			// A new builder is made on every call, so each emitted member set carries the mu,
			// sigma and extra passed in here.
			VariableFieldGenerator.AddVarAndGenFields(members, context, options, unit, new NormalGeneratorBuilder(unit, mu, sigma, extra));
		}

		/// <summary>
		/// Adds the assignments of the variable and generator of the specified element.
		/// </summary>
		public static void AddGeneratorStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression mu, Expression sigma, Expression extra)
		{
			VariableFieldGenerator.AddVarAndGenAssignments(stmts, context, options, unit, new NormalGeneratorBuilder(unit, mu, sigma, extra));
		}

		/// <summary>
		/// Adds the assignments of the variable and generator of the specified element for the n-th step.
		/// </summary>
		public static void AddIndexedGeneratorStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, int n, DataUnit unit, Expression mu, Expression sigma, Expression extra)
		{
			// Unlike AddGeneratorStatements, this goes through AddVarAndGenAssignmentsAtZero and
			// also receives the step number n.
			VariableFieldGenerator.AddVarAndGenAssignmentsAtZero(stmts, context, options, n, unit, new NormalGeneratorBuilder(unit, mu, sigma, extra));
		}

		/// <summary>
		/// Adds the initialization statements of the specified element.
		/// </summary>
		public static void AddGeneratorInitStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression mu, Expression sigma, Expression extra)
		{
			// Initialization builds no generator; it only emits the statement from
			// AddUnsupportedVarStatement, so the generator must come from the member and
			// assignment paths.
			VariableFieldGenerator.AddUnsupportedVarStatement(stmts, context, options, unit);
		}

		/// <summary>
		/// Adds the update statements of the specified element.
		/// </summary>
		public static void AddGeneratorUpdateStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, DataUnit unit, Expression mu, Expression sigma, Expression extra)
		{
			VariableFieldGenerator.AddVarUpdate(stmts, context, options, unit);
		}

		/// <summary>
		/// This class represents a code generator that generates the next value of
		/// the normal random generator for the current simulation run.
		/// </summary>
		public class NormalGeneratorBuilder : VariableFieldGenerator.VariableFieldSource
		{
			private DataUnit unit;
			private Expression mu;
			private Expression sigma;
			private Expression extra;

			public NormalGeneratorBuilder(DataUnit unit, Expression mu, Expression sigma, Expression extra)
			{
				this.unit = unit;
				this.mu = mu;
				this.sigma = sigma;
				this.extra = extra;
			}

			/// <summary>
			/// Returns the type of the generator field.
			/// </summary>
			public override CodeTypeReference GetVarDeclaredType()
			{
				return new CodeTypeReference(typeof(RenreNex.Lang.Simulations.Generators.NormalGenerator));
			}

			/// <summary>
			/// Returns an expression that creates the generator for the current simulation run.
			/// </summary>
			public override CodeExpression GetVarInitialValue()
			{
				// The generated code must have an argument named run0 in scope where this
				// initializer is emitted, because the generator is constructed from the current
				// simulation run.
				CodeExpression simulationRunExpr = new CodeArgumentReferenceExpression("run0");
				return new CodeObjectCreateExpression(
					typeof(RenreNex.Lang.Simulations.Generators.NormalGenerator),
					simulationRunExpr);
			}

			/// <summary>
			/// Returns an expression for the next normal random value, scaled by sigma and shifted by mu.
			/// </summary>
			/// <param name="context">Specifies a current generation context.</param>
			public override CodeExpression BuildVarValue(SimulationCodeTypes context)
			{
				// For an indexed element the generator field is itself indexed, so the same index
				// parameters address both the generator and mu and sigma.
				IExpressionNode fb = unit.GetContext().GetLayer();
				CodeExpression[] args = (fb != null) ? fb.Parameters() : null;
				// The field name is "gen" followed by the element id, so id 7 gives this.gen7.
				CodeExpression fieldExpr =
					new CodeFieldReferenceExpression(
						new CodeThisReferenceExpression(),
						"gen" + unit.GetId().ToString());
				if (fb != null)
				{
					fieldExpr = fb.RenderWithArgs(context, args, fieldExpr);
				}

				// Every branch below uses this Next() call, either scaled and shifted or returned
				// as it is.
				CodeExpression result = new CodeMethodInvokeExpression(fieldExpr, "Next");

				// When mu has no index at position 0, the result is sigma * Next() + mu. For
				// example, mu 10, sigma 2 and a draw of 0.5 give 11.
				if (!mu.HasIndexAt(0))
				{
					// An indexed element renders mu and sigma with the same index arguments as the
					// generator field, so all three refer to the same index value.
					CodeExpression muExpr = (fb != null) ? ((CacheMetricExpressions.IRoundOperator)mu.CreateIndexedExpression(context, args)).Render5(context) : ((CacheMetricExpressions.IRoundOperator)mu.CreateExpression(context)).Render5(context);
					CodeExpression sigmaExpr = (fb != null) ? ((CacheMetricExpressions.IRoundOperator)sigma.CreateIndexedExpression(context, args)).Render5(context) : ((CacheMetricExpressions.IRoundOperator)sigma.CreateExpression(context)).Render5(context);
					return new CodeBinaryOperatorExpression(
						new CodeBinaryOperatorExpression(sigmaExpr, CodeBinaryOperatorType.Multiply, result),
						CodeBinaryOperatorType.Add,
						muExpr);
				}

				// This is reached only when mu has an index at 0; mu is then not added, and sigma
				// scales the draw only if it has no index at 1.
				if (!sigma.HasIndexAt(1))
				{
					CodeExpression sigmaExpr = (fb != null) ? ((CacheMetricExpressions.IRoundOperator)sigma.CreateIndexedExpression(context, args)).Render5(context) : ((CacheMetricExpressions.IRoundOperator)sigma.CreateExpression(context)).Render5(context);
					return new CodeBinaryOperatorExpression(sigmaExpr, CodeBinaryOperatorType.Multiply, result);
				}

				// The draw is returned unscaled only when mu has an index at 0 and sigma has an
				// index at 1.
				return result;
			}
		}
	}
}
