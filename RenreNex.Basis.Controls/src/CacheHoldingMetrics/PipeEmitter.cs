using System.CodeDom;
using System.Diagnostics;

using CodeDomAdapters;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
	/// <summary>
	/// Generates the code for a model element that keeps its values in a pair of arrays,
	/// one of them for the discrete values.
	/// </summary>
	public class PipeEmitter : CodeGenBase
	{
		/// <summary>
		/// Returns the sum of the array items without special treatment of space.
		/// </summary>
		public static CodeExpression CreateVariableExpression(SimulationCodeTypes context, ComputationBlock descr)
		{
			// Each public method has a variant for non-indexed and for indexed elements. The
			// assertion stops generation when a caller picks the variant that does not match the
			// element.
			Trace.Assert(descr.Result().GetContext().GetLayer() == null, "descr.Result.Space.Index == null");
			return ArrayVarReferenceExpression(context, descr, false);
		}

		/// <summary>
		/// Returns the sum of the array items with special treatment of space.
		/// </summary>
		public static CodeExpression CreateIndexedVariableExpression(SimulationCodeTypes context, CodeExpression[] args, ComputationBlock descr)
		{
			Trace.Assert(descr.Result().GetContext().GetLayer() != null, "descr.Result.Space.Index != null");
			return SpaceVarReferenceExpression(context, args, descr, false);
		}

		/// <summary>
		/// Returns the sum of the array items converted to an integer, without special treatment of space.
		/// </summary>
		public static CodeExpression CreateWrappedVariableExpression(SimulationCodeTypes context, ComputationBlock descr)
		{
			Trace.Assert(descr.Result().GetContext().GetLayer() == null, "descr.Result.Space.Index == null");
			return ConvertHelper.ToInt32(ArrayVarReferenceExpression(context, descr, false));
		}

		/// <summary>
		/// Returns the sum of the array items converted to an integer, with special treatment of space.
		/// </summary>
		public static CodeExpression CreateWrappedIndexedVariableExpression(SimulationCodeTypes context, CodeExpression[] args, ComputationBlock descr)
		{
			Trace.Assert(descr.Result().GetContext().GetLayer() != null, "descr.Result.Space.Index != null");
			return ConvertHelper.ToInt32(SpaceVarReferenceExpression(context, args, descr, false));
		}

		/// <summary>
		/// Returns the sum of the array items converted to a boolean, without special treatment of space.
		/// </summary>
		public static CodeExpression CreateSecondaryVariableExpression(SimulationCodeTypes context, ComputationBlock descr)
		{
			Trace.Assert(descr.Result().GetContext().GetLayer() == null, "descr.Result.Space.Index == null");
			return ConvertHelper.ToBoolean(ArrayVarReferenceExpression(context, descr, false));
		}

		/// <summary>
		/// Returns the sum of the array items converted to a boolean, with special treatment of space.
		/// </summary>
		public static CodeExpression CreateSecondaryIndexedVariableExpression(SimulationCodeTypes context, CodeExpression[] args, ComputationBlock descr)
		{
			Trace.Assert(descr.Result().GetContext().GetLayer() != null, "descr.Result.Space.Index != null");
			return ConvertHelper.ToBoolean(SpaceVarReferenceExpression(context, args, descr, false));
		}

		/// <summary>
		/// Returns a reference to the array without special treatment of space.
		/// </summary>
		public static CodeExpression CreateRawVariableExpression(SimulationCodeTypes context, ComputationBlock descr)
		{
			Trace.Assert(descr.Result().GetContext().GetLayer() == null, "descr.Result.Space.Index == null");
			return ArrayVarFieldReferenceExpression(context, descr, false);
		}

		/// <summary>
		/// Returns a reference to the array with special treatment of space.
		/// </summary>
		public static CodeExpression CreateRawIndexedVariableExpression(SimulationCodeTypes context, CodeExpression[] args, ComputationBlock descr)
		{
			Trace.Assert(descr.Result().GetContext().GetLayer() != null, "descr.Result.Space.Index != null");
			return SpaceVarFieldReferenceExpression(context, args, descr, false);
		}

		/// <summary>
		/// Returns a reference to the continuous or discrete array without special treatment of space.
		/// </summary>
		public static CodeExpression CreateVariableExpressionOfKind(SimulationCodeTypes context, ComputationBlock descr, bool discrete)
		{
			Trace.Assert(descr.Result().GetContext().GetLayer() == null, "descr.Result.Space.Index == null");
			return ArrayVarFieldReferenceExpression(context, descr, discrete);
		}

		/// <summary>
		/// Returns a reference to the continuous or discrete array with special treatment of space.
		/// </summary>
		public static CodeExpression CreateIndexedVariableExpressionOfKind(SimulationCodeTypes context, CodeExpression[] args, ComputationBlock descr, bool discrete)
		{
			Trace.Assert(descr.Result().GetContext().GetLayer() != null, "descr.Result.Space.Index != null");
			return SpaceVarFieldReferenceExpression(context, args, descr, discrete);
		}

		/// <summary>
		/// Adds the fields of the continuous and discrete arrays.
		/// </summary>
		public static void AddVariableMembers(CodeTypeMemberCollection members, SimulationCodeTypes context, CodeGenOptions options, ComputationBlock descr)
		{
			// The continuous array is declared first, then the discrete one; the two are named
			// varN and varND.
			members.Add(DeclarationCodeMember(context, descr, false));
			members.Add(DeclarationCodeMember(context, descr, true));
		}

		/// <summary>
		/// Generates code for the specified computation.
		/// </summary>
		public static void AddVariableStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, ComputationBlock descr)
		{
		}

		/// <summary>
		/// Generates code for n-th step of the specified computation.
		/// </summary>
		public static void AddIndexedVariableStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, int n, ComputationBlock descr)
		{
		}

		/// <summary>
		/// Generates the initialization code for the specified computation.
		/// </summary>
		public static void AddVariableInitStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, ComputationBlock descr)
		{
		}

		/// <summary>
		/// Generates the update code for the specified computation.
		/// </summary>
		public static void AddVariableUpdateStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, ComputationBlock descr)
		{
		}

		/// <summary>
		/// Both arrays are given a length of descr.Count(), so a count of 0 gives two empty arrays.
		/// </summary>
		private static void GenerateCodeDefaultWithoutSpace(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, ComputationBlock descr)
		{
			CodeExpression arrayExpr1 = ArrayVarFieldReferenceExpression(context, descr, false);
			CodeExpression arrayExpr2 = ArrayVarFieldReferenceExpression(context, descr, true);
			CodeExpression initialValueExpr = new CodeArrayCreateExpression(context.DoubleArrayType(), descr.Count());
			stmts.Add(new CodeAssignStatement(arrayExpr1, initialValueExpr));
			// The same CodeDom node is used in both assignments. It is rendered once per
			// statement, so the generated code creates two separate arrays rather than one shared
			// array.
			stmts.Add(new CodeAssignStatement(arrayExpr2, initialValueExpr));
		}

		/// <summary>
		/// The suffix is what separates the discrete array's field from the continuous one: id 5
		/// gives var5 and var5D.
		/// </summary>
		private static string DiscreteSuffix (bool discrete)
		{
			return discrete ? "D" : "";
		}

		private static CodeTypeMember DeclarationCodeMember(SimulationCodeTypes context, ComputationBlock descr, bool discrete)
		{
			IExpressionNode fb = descr.Result().GetContext().GetLayer();
			CodeTypeReference type = context.DoubleArrayType();
			if (fb != null)
			{
				// For an indexed element the double array type is wrapped by the index, giving one
				// pair of arrays per index value.
				type = fb.ResolveType(type);
			}

			return new CodeMemberField(
				type,
				"var" + descr.Result().GetId().ToString() + DiscreteSuffix(discrete));
		}

		/// <summary>
		/// This overload never applies the index and returns the bare field. It is needed where the
		/// index block itself binds the field, as in DeclareArgs and AssignAll.
		/// </summary>
		private static CodeExpression ArrayVarFieldReferenceExpression(ComputationBlock descr, bool discrete)
		{
			return new CodeFieldReferenceExpression(
				new CodeThisReferenceExpression(),
				"var" + descr.Result().GetId().ToString() + DiscreteSuffix(discrete));
		}

		/// <summary>
		/// The items are summed left to right, each passed through MapExpression. Count 3 gives
		/// map(var5[0]) + map(var5[1]) + map(var5[2]), and count 0 gives the literal 0.0.
		/// </summary>
		private static CodeExpression ArrayVarReferenceExpression(SimulationCodeTypes context, ComputationBlock descr, bool discrete)
		{
			CodeExpression expr;
			if (descr.Count() > 0)
			{
				expr = context.MapExpression(ArrayVarReferenceExpression(context, descr, discrete, 0));

				for (int i = 1; i < descr.Count(); i ++)
				{
					CodeExpression expr1 = context.MapExpression(ArrayVarReferenceExpression(context, descr, discrete, i));
					expr = new CodeBinaryOperatorExpression(expr, CodeBinaryOperatorType.Add, expr1);
				}
			}
			else
			{
				expr = new CodePrimitiveExpression(0.0);
			}

			return expr;
		}

		/// <summary>
		/// This is the indexed counterpart of the sum above; the same index arguments are applied
		/// to every item.
		/// </summary>
		private static CodeExpression SpaceVarReferenceExpression(SimulationCodeTypes context, CodeExpression[] spaceExprs, ComputationBlock descr, bool discrete)
		{
			CodeExpression expr;
			if (descr.Count() > 0)
			{
				expr = context.MapExpression(SpaceVarReferenceExpression(context, spaceExprs, descr, discrete, 0));

				for (int i = 1; i < descr.Count(); i ++)
				{
					CodeExpression expr1 = context.MapExpression(SpaceVarReferenceExpression(context, spaceExprs, descr, discrete, i));
					expr = new CodeBinaryOperatorExpression(expr, CodeBinaryOperatorType.Add, expr1);
				}
			}
			else
			{
				expr = new CodePrimitiveExpression(0.0);
			}

			return expr;
		}

		private static CodeExpression ArrayVarFieldReferenceExpression(SimulationCodeTypes context, ComputationBlock descr, bool discrete)
		{
			IExpressionNode fb = descr.Result().GetContext().GetLayer();
			CodeExpression targetExpr =
				new CodeFieldReferenceExpression(
					new CodeThisReferenceExpression(),
					"var" + descr.Result().GetId().ToString() + DiscreteSuffix(discrete));
			if (fb == null)
			{
				return targetExpr;
			}

			// Without arguments the index renders the field in its own default form; the Space
			// variant below supplies explicit arguments.
			return fb.RenderWith(context, targetExpr);
		}

		private static CodeExpression SpaceVarFieldReferenceExpression(SimulationCodeTypes context, CodeExpression[] spaceExprs, ComputationBlock descr, bool discrete)
		{
			IExpressionNode fb = descr.Result().GetContext().GetLayer();
			CodeExpression targetExpr =
				new CodeFieldReferenceExpression(
					new CodeThisReferenceExpression(),
					"var" + descr.Result().GetId().ToString() + DiscreteSuffix(discrete));
			// fb is used without a null check, so callers must only reach this for indexed
			// elements, as the assertions in the public methods require.
			return fb.RenderWithArgs(context, spaceExprs, targetExpr);
		}

		private static CodeExpression ArrayVarReferenceExpression(SimulationCodeTypes context, ComputationBlock descr, bool discrete, int n)
		{
			CodeExpression expr1 = ArrayVarFieldReferenceExpression(context, descr, discrete);
			CodeExpression expr2 = new CodePrimitiveExpression(n);
			// The item position is emitted as an integer literal, so each item has a fixed slot in
			// the array.
			return new CodeArrayIndexerExpression(expr1, expr2);
		}

		private static CodeExpression SpaceVarReferenceExpression(SimulationCodeTypes context, CodeExpression[] spaceExprs, ComputationBlock descr, bool discrete, int n)
		{
			CodeExpression expr1 = SpaceVarFieldReferenceExpression(context, spaceExprs, descr, discrete);
			CodeExpression expr2 = new CodePrimitiveExpression(n);
			return new CodeArrayIndexerExpression(expr1, expr2);
		}

		/// <summary>
		/// Generates the code for a single item of the arrays.
		/// </summary>
		public class PipeItemEmitter : CodeGenBase
		{
			/// <summary>
			/// Returns the specified array item without special treatment of space.
			/// </summary>
			public static CodeExpression CreateArrayElementExpression(SimulationCodeTypes context, ComputationBlock descr, int index)
			{
				Trace.Assert(descr.Result().GetContext().GetLayer() == null, "descr.Result.Space.Index == null");
				return PipeEmitter.ArrayVarReferenceExpression(context, descr, false, index);
			}

			/// <summary>
			/// Returns the specified array item with special treatment of space.
			/// </summary>
			public static CodeExpression CreateIndexedArrayElementExpression(SimulationCodeTypes context, CodeExpression[] args, ComputationBlock descr, int index)
			{
				Trace.Assert(descr.Result().GetContext().GetLayer() != null, "descr.Result.Space.Index != null");
				return PipeEmitter.SpaceVarReferenceExpression(context, args, descr, false, index);
			}

			/// <summary>
			/// Returns the specified array item converted to an integer, without special treatment of space.
			/// </summary>
			public static CodeExpression CreateWrappedArrayElementExpression(SimulationCodeTypes context, ComputationBlock descr, int index)
			{
				Trace.Assert(descr.Result().GetContext().GetLayer() == null, "descr.Result.Space.Index == null");
				return ConvertHelper.ToInt32(PipeEmitter.ArrayVarReferenceExpression(context, descr, false, index));
			}

			/// <summary>
			/// Returns the specified array item converted to an integer, with special treatment of space.
			/// </summary>
			public static CodeExpression CreateWrappedIndexedArrayElementExpression(SimulationCodeTypes context, CodeExpression[] args, ComputationBlock descr, int index)
			{
				Trace.Assert(descr.Result().GetContext().GetLayer() != null, "descr.Result.Space.Index != null");
				return ConvertHelper.ToInt32(PipeEmitter.SpaceVarReferenceExpression(context, args, descr, false, index));
			}

			/// <summary>
			/// Returns the specified array item converted to a boolean, without special treatment of space.
			/// </summary>
			public static CodeExpression CreateSecondaryArrayElementExpression(SimulationCodeTypes context, ComputationBlock descr, int index)
			{
				Trace.Assert(descr.Result().GetContext().GetLayer() == null, "descr.Result.Space.Index == null");
				return ConvertHelper.ToBoolean(PipeEmitter.ArrayVarReferenceExpression(context, descr, false, index));
			}

			/// <summary>
			/// Returns the specified array item converted to a boolean, with special treatment of space.
			/// </summary>
			public static CodeExpression CreateSecondaryIndexedArrayElementExpression(SimulationCodeTypes context, CodeExpression[] args, ComputationBlock descr, int index)
			{
				Trace.Assert(descr.Result().GetContext().GetLayer() != null, "descr.Result.Space.Index != null");
				return ConvertHelper.ToBoolean(PipeEmitter.SpaceVarReferenceExpression(context, args, descr, false, index));
			}

			/// <summary>
			/// Adds the fields of the specified array item.
			/// </summary>
			public static void AddArrayMembers(CodeTypeMemberCollection members, SimulationCodeTypes context, CodeGenOptions options, ComputationBlock descr, int index)
			{
			}

			/// <summary>
			/// Generates code for the specified array item; the first item also creates the arrays.
			/// </summary>
			public static void AddArrayStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, ComputationBlock descr, int index, Expression expr)
			{
				IExpressionNode fb = descr.Result().GetContext().GetLayer();
				// Only item 0 creates the arrays, so its statements must come before those of
				// every other item. Otherwise the later items would write into arrays that do not
				// exist yet.
				if (index == 0)
				{
					if (fb != null)
					{
						// The raw fields are passed to DeclareArgs together with their double
						// array types, so the index block can allocate and bind a pair of arrays
						// for each index value.
						CodeExpression[] targets = new CodeExpression[]
						{
							PipeEmitter.ArrayVarFieldReferenceExpression(descr, false),
							PipeEmitter.ArrayVarFieldReferenceExpression(descr, true)
						};
						CodeTypeReference[] types = new CodeTypeReference[] { context.DoubleArrayType(), context.DoubleArrayType() };
						StatementBlock block = fb.DeclareArgs(context, targets, types);
						// Creating the arrays and assigning item 0 both go inside the block, so
						// they run for every index value.
						PipeEmitter.GenerateCodeDefaultWithoutSpace(block.StatementCollection(), context, options, descr);
						AddArrayAssignments(block.StatementCollection(), context, options, descr, index, expr);
						stmts.AddRange(block.Statements());
						return;
					}

					PipeEmitter.GenerateCodeDefaultWithoutSpace(stmts, context, options, descr);
					AddArrayAssignments(stmts, context, options, descr, index, expr);
					return;
				}

				if (fb != null)
				{
					// Later items only need the index parameters declared. The arrays already
					// exist from item 0.
					StatementBlock block = fb.DeclareAll(context);
					AddArrayAssignments(block.StatementCollection(), context, options, descr, index, expr);
					stmts.AddRange(block.Statements());
					return;
				}

				AddArrayAssignments(stmts, context, options, descr, index, expr);
			}

			/// <summary>
			/// Generates code for the specified array item at the given step.
			/// </summary>
			public static void AddIndexedArrayStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, int phase, ComputationBlock descr, int index, Expression expr)
			{
				IExpressionNode fb = descr.Result().GetContext().GetLayer();
				if (fb != null)
				{
					StatementBlock block = fb.DeclareAll(context);
					AddIndexedArrayAssignments(block.StatementCollection(), context, options, phase, descr, index, expr);
					stmts.AddRange(block.Statements());
					return;
				}

				AddIndexedArrayAssignments(stmts, context, options, phase, descr, index, expr);
			}

			/// <summary>
			/// Generates the initialization code for the specified array item.
			/// </summary>
			public static void AddArrayInitStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, ComputationBlock descr, int index, Expression expr)
			{
				// Initialization uses phase 0, which writes the value into both the continuous and
				// the discrete array.
				AddIndexedArrayStatements(stmts, context, options, 0, descr, index, expr);
			}

			/// <summary>
			/// Generates the update code for the arrays; only the first item produces statements.
			/// </summary>
			public static void AddArrayUpdateStatements(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, ComputationBlock descr, int index, Expression expr)
			{
				// The update emits statements only for item 0 of an indexed element; in every
				// other case it adds nothing. AssignAll receives both raw array fields.
				if (index == 0)
				{
					IExpressionNode fb = descr.Result().GetContext().GetLayer();
					if (fb != null)
					{
						CodeExpression arrayExpr1 = PipeEmitter.ArrayVarFieldReferenceExpression(descr, false);
						CodeExpression arrayExpr2 = PipeEmitter.ArrayVarFieldReferenceExpression(descr, true);
						stmts.AddRange(fb.AssignAll(context, new CodeExpression[] { arrayExpr1, arrayExpr2 }));
					}
				}
			}

			private static void AddArrayAssignments(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, ComputationBlock descr, int index, Expression expr)
			{
				IExpressionNode fb = descr.Result().GetContext().GetLayer();
				CodeExpression itemExpr1 = PipeEmitter.ArrayVarReferenceExpression(context, descr, false, index);
				CodeExpression itemExpr2 = PipeEmitter.ArrayVarReferenceExpression(context, descr, true, index);
				// For an indexed element the value expression is rendered with the index
				// parameters, so each index value reads its own inputs.
				CodeExpression valueExpr = (fb != null) ? ((CacheMetricExpressions.IRoundOperator)expr.CreateIndexedExpression(context, fb.Parameters())).Render5(context) : ((CacheMetricExpressions.IRoundOperator)expr.CreateExpression(context)).Render5(context);
				// The continuous and the discrete item are both set to the same value.
				stmts.Add(context.CreateAssignment(itemExpr1, valueExpr));
				stmts.Add(context.CreateAssignment(itemExpr2, valueExpr));
			}

			private static void AddIndexedArrayAssignments(CodeStatementCollection stmts, SimulationCodeTypes context, CodeGenOptions options, int phase, ComputationBlock descr, int index, Expression expr)
			{
				IExpressionNode fb = descr.Result().GetContext().GetLayer();
				CodeExpression[] args = (fb != null) ? fb.Parameters() : null;
				// Phase 0 seeds both arrays with the same value.
				if (phase == 0)
				{
					CodeExpression itemExpr1 = PipeEmitter.ArrayVarReferenceExpression(context, descr, false, index);
					CodeExpression itemExpr2 = PipeEmitter.ArrayVarReferenceExpression(context, descr, true, index);
					CodeExpression valueExpr = (fb != null) ? ((CacheMetricExpressions.IRoundOperator)expr.CreateIndexedExpression(context, args)).Render5(context) : ((CacheMetricExpressions.IRoundOperator)expr.CreateExpression(context)).Render5(context);
					stmts.Add(context.CreateAssignmentValue(itemExpr1, valueExpr));
					stmts.Add(context.CreateAssignmentValue(itemExpr2, valueExpr));
					return;
				}

				// In later phases only the continuous array is written, and only when the
				// argument's style is not discrete. The discrete array keeps the value it already
				// holds.
				if (!descr.GetArgument(index).GetStyle().IsDiscrete())
				{
					CodeExpression itemExpr = PipeEmitter.ArrayVarReferenceExpression(context, descr, false, index);
					CodeExpression valueExpr = (fb != null) ? ((CacheMetricExpressions.IRoundOperator)expr.CreateIndexedExpression(context, args)).Render5(context) : ((CacheMetricExpressions.IRoundOperator)expr.CreateExpression(context)).Render5(context);
					stmts.Add(context.CreateAssignmentValue(itemExpr, valueExpr));
				}
			}
		}
	}
}
