/*
 * Generates code for an n-th order smooth. The top-level methods pass their unit and order
 * straight to RungeKuttaCodeBuilder, which declares, updates and finalizes one set of fields per
 * stage. The nested SynchronizationCodeGen fills the K rate fields of those stages. It rebuilds
 * the field names with the same "var" + id + kind + StageSuffix pattern, so the names it writes
 * must match what the staged declarations create. Initialization is not handled by either class.
 */
using System;
using System.CodeDom;

using App.Generators;
using CacheMetricExpressions;
using Core;
using ModelGraph;
using Model;

namespace App.CodeGeneration
{
	/// <summary>
	/// Emits the code of an n-th order smooth: one integration stage per order, the output being
	/// stage 1 (the unsuffixed fields) and the input flowing in at stage n.
	/// </summary>
	public class ExpressionCodeGen : CodeGenBase
	{
		/// <summary>
		/// Each value form (initial, continuous, budget) has a plain overload and an indexed
		/// overload that forwards the caller's indices.
		/// </summary>
		public static CodeExpression GetInitialExpression(SimulationCodeTypes types, DataUnit unit)
		{
			return RungeKuttaCodeBuilder.ToExpression(types, unit);
		}

		public static CodeExpression GetInitialExpression(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
		{
			return RungeKuttaCodeBuilder.ToExpressionWithArgs(types, indices, unit);
		}

		public static CodeExpression GetContinuousExpression(SimulationCodeTypes types, DataUnit unit)
		{
			return RungeKuttaCodeBuilder.ToWrappedExpression(types, unit);
		}

		public static CodeExpression GetContinuousExpression(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
		{
			return RungeKuttaCodeBuilder.ToWrappedExpressionWithArgs(types, indices, unit);
		}

		public static CodeExpression GetBudgetExpression(SimulationCodeTypes types, DataUnit unit)
		{
			return RungeKuttaCodeBuilder.ToAlternateExpression(types, unit);
		}

		public static CodeExpression GetBudgetExpression(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
		{
			return RungeKuttaCodeBuilder.ToAlternateExpressionWithArgs(types, indices, unit);
		}

		/// <summary>
		/// The order sets how many staged field sets are declared; SynchronizationCodeGen later
		/// writes K fields for stages order down to 1.
		/// </summary>
		public static void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, int order)
		{
			RungeKuttaCodeBuilder.AddStagedFieldDeclarations(members, types, options, unit, order);
		}

		/// <summary>
		/// Every stage starts from the initial unit's value.
		/// </summary>
		public static void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, int order)
		{
			RungeKuttaCodeBuilder.AddStagedUpdateStatements(statements, types, options, unit, order);
		}

		public static void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, DataUnit unit, int order)
		{
			RungeKuttaCodeBuilder.AddStepUpdateStatements(statements, types, options, step, unit, order);
		}

		/// <summary>
		/// The builder method used here is the unsupported-initialization variant, so this step
		/// produces no usable initialization.
		/// </summary>
		public static void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, int order)
		{
			RungeKuttaCodeBuilder.AddInitStatementsUnsupported(statements, types, options, unit, order);
		}

		public static void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, int order)
		{
			RungeKuttaCodeBuilder.AddFinalStagedStatements(statements, types, options, unit, order);
		}

		/// <summary>
		/// Stores the rate of each smooth stage into its K fields: a stage moves toward its source
		/// (the input for stage n, the stage above it otherwise) over the delay time divided by
		/// the order.
		/// </summary>
		public class SynchronizationCodeGen : CodeGenBase
		{
			/// <summary>
			/// Declares nothing, because the K fields come from the staged declarations.
			/// </summary>
			public static void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, DataUnit input, DataUnit delay, int order)
			{
			}

			/// <summary>
			/// The plain statement pass writes K1 of every stage.
			/// </summary>
			public static void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, DataUnit input, DataUnit delay, int order)
			{
				AddRateAssignments(statements, types, 1, unit, input, delay, order);
			}

			/// <summary>
			/// Writes K(step + 1) of every stage for the given step of the method.
			/// </summary>
			public static void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, DataUnit unit, DataUnit input, DataUnit delay, int order)
			{
				// Example: step 0 writes K1, and step 2 writes K3 of each stage.
				AddRateAssignments(statements, types, step + 1, unit, input, delay, order);
			}

			public static void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, DataUnit input, DataUnit delay, int order)
			{
				// The smooth's rates have no initialization step, so any call fails.
				throw new NotSupportedException();
			}

			public static void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, DataUnit input, DataUnit delay, int order)
			{
			}

			/// <summary>
			/// With a node, the assignments are placed inside the block from DeclareAll.
			/// </summary>
			private static void AddRateAssignments(CodeStatementCollection statements, SimulationCodeTypes types, int k, DataUnit unit, DataUnit input, DataUnit delay, int order)
			{
				// A non-null layer means the unit is arrayed; the assignments must then be
				// rendered per element inside the node's declared block.
				IExpressionNode node = unit.GetContext().GetLayer();
				if (node != null)
				{
					// The assignments are added to the block's own collection first, and the
					// finished block's statements are then copied out, so the declarations come
					// before the assignments.
					StatementBlock block = node.DeclareAll(types);
					AppendRateAssignments(block.StatementCollection(), types, node, k, unit, input, delay, order);
					statements.AddRange(block.Statements());
				}
				else
				{
					AppendRateAssignments(statements, types, null, k, unit, input, delay, order);
				}
			}

			private static void AppendRateAssignments(CodeStatementCollection statements, SimulationCodeTypes types, IExpressionNode node, int k, DataUnit unit, DataUnit input, DataUnit delay, int order)
			{
				// The order is emitted as a double literal, so the generated division is floating
				// point even if the delay is an integer.
				CodeExpression time = new CodeBinaryOperatorExpression(
					ReadValue(types, node, delay),
					CodeBinaryOperatorType.Divide,
					new CodePrimitiveExpression((double)order));
				// Stages run from the top down; an order of 0 writes nothing. Example with order 3
				// and delay D: time is D / 3.0, K for stage 3 is (input - stage3) / time, K for
				// stage 2 is (stage3 - stage2) / time, and K for stage 1 is (stage2 - stage1) /
				// time.
				for (int stage = order; stage > 0; stage--)
				{
					// Only the top stage reads the external input; every lower stage reads the
					// current field of the stage above it.
					CodeExpression source = (stage == order)
						? ReadValue(types, node, input)
						: types.MapExpression(Field(types, node, unit, "", stage + 1));
					CodeExpression value = types.MapExpression(Field(types, node, unit, "", stage));
					CodeExpression rate = new CodeBinaryOperatorExpression(
						new CodeBinaryOperatorExpression(source, CodeBinaryOperatorType.Subtract, value),
						CodeBinaryOperatorType.Divide,
						time);
					// The K index selects which Runge-Kutta slope this pass fills, for example K1
					// for the plain pass.
					statements.Add(types.CreateAssignmentValue(Field(types, node, unit, "K" + k.ToString(), stage), rate));
				}
			}

			/// <summary>
			/// An empty kind gives the value field and "K" + k gives a rate field, both with the
			/// stage's suffix appended.
			/// </summary>
			private static CodeExpression Field(SimulationCodeTypes types, IExpressionNode node, DataUnit unit, string kind, int stage)
			{
				CodeExpression field = new CodeFieldReferenceExpression(
					new CodeThisReferenceExpression(),
					"var" + unit.GetId().ToString() + kind + RungeKuttaCodeBuilder.StageSuffix(stage));
				// With a node, the node renders the field reference, which is how arrayed units
				// get their per-element access.
				return node != null ? node.RenderWith(types, field) : field;
			}

			private static CodeExpression ReadValue(SimulationCodeTypes types, IExpressionNode node, DataUnit source)
			{
				// Indexed units read the source through the node's parameters so that input and
				// delay match the element being updated.
				ICodeGenerator code = node != null
					? source.GetValue().CreateIndexedExpression(types, node.Parameters())
					: source.GetValue().CreateExpression(types);
				return ((IRoundOperator)code).Render5(types);
			}
		}
	}
}
