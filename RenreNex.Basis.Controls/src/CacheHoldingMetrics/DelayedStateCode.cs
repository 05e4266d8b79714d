using System.CodeDom;

using Model;
using ModelGraph;
using CacheMetricExpressions;

namespace CacheHoldingMetrics
{
	/// <summary>
	/// Generates the fields that keep the start and last values of a range.
	/// </summary>
	public class DelayedStateCode: CodeGenBase
	{
		/// <summary>
		/// Return the start value expression.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="range">the range</param>
		public static CodeExpression BuildDelayedStateExpression(SimulationCodeTypes types, RangeNode range)
		{
			// With stored set to false, the value is recomputed from the range start expression
			// and the field is not read.
			return StartValueExpression(types, range, false);
		}

		/// <summary>
		/// Return the start value expression by the specified arguments.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="args">a sequence of arguments</param>
		/// <param name="range">the range</param>
		public static CodeExpression BuildDelayedStateFromArgsExpression(SimulationCodeTypes types, CodeExpression[] args, RangeNode range)
		{
			// The argument overloads call the context's RenderWithArgs, so they expect a range
			// whose result has an index context.
			return StartValueExpression(types, args, range, false);
		}

		/// <summary>
		/// Return the start value expression, either computed or read from its field.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="range">the range</param>
		/// <param name="stored">whether the stored field is read</param>
		public static CodeExpression BuildDelayedStateFlaggedExpression(SimulationCodeTypes types, RangeNode range, bool stored)
		{
			return StartValueExpression(types, range, stored);
		}

		/// <summary>
		/// Return the start value expression by the specified arguments, either computed or read from its field.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="args">a sequence of arguments</param>
		/// <param name="range">the range</param>
		/// <param name="stored">whether the stored field is read</param>
		public static CodeExpression BuildDelayedStateFlaggedFromArgsExpression(SimulationCodeTypes types, CodeExpression[] args, RangeNode range, bool stored)
		{
			return StartValueExpression(types, args, range, stored);
		}

		/// <summary>
		/// Return the last value expression.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="range">the range</param>
		public static CodeExpression BuildDelayedLastExpression(SimulationCodeTypes types, RangeNode range)
		{
			return LastValueExpression(types, range, false);
		}

		/// <summary>
		/// Return the last value expression by the specified arguments.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="args">a sequence of arguments</param>
		/// <param name="range">the range</param>
		public static CodeExpression BuildDelayedLastFromArgsExpression(SimulationCodeTypes types, CodeExpression[] args, RangeNode range)
		{
			return LastValueExpression(types, args, range, false);
		}

		/// <summary>
		/// Return the last value expression, either computed or read from its field.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="range">the range</param>
		/// <param name="stored">whether the stored field is read</param>
		public static CodeExpression BuildDelayedLastFlaggedExpression(SimulationCodeTypes types, RangeNode range, bool stored)
		{
			return LastValueExpression(types, range, stored);
		}

		/// <summary>
		/// Return the last value expression by the specified arguments, either computed or read from its field.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="args">a sequence of arguments</param>
		/// <param name="range">the range</param>
		/// <param name="stored">whether the stored field is read</param>
		public static CodeExpression BuildDelayedLastFlaggedFromArgsExpression(SimulationCodeTypes types, CodeExpression[] args, RangeNode range, bool stored)
		{
			return LastValueExpression(types, args, range, stored);
		}

		/// <summary>
		/// Define the members that keep the start and last values.
		/// </summary>
		/// <param name="members">the members of the generated class</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="range">the range</param>
		public static void AddDelayedStateFields(CodeTypeMemberCollection members,
			SimulationCodeTypes types,
			CodeGenOptions options,
			RangeNode range)
		{
			// Both fields hold ints passed through MapTypeArgument. With an index context, the
			// context then resolves each mapped type.
			CodeTypeReference[] fieldTypes = new CodeTypeReference[]{ types.MapTypeArgument(StartType()), types.MapTypeArgument(LastType()) };
			if (range.RangeResult().GetContext().GetLayer() != null)
			{
				fieldTypes[0] = range.RangeResult().GetContext().GetLayer().ResolveType(fieldTypes[0]);
				fieldTypes[1] = range.RangeResult().GetContext().GetLayer().ResolveType(fieldTypes[1]);
			}
			// The names are "start" + id + "D" and "last" + id + "D", so id 3 gives start3D and
			// last3D. The reference helpers below build the same strings, so all of them must
			// change together.
			CodeMemberField startField = new CodeMemberField(fieldTypes[0], "start" + range.RangeResult().GetId().ToString() + "D");
			CodeMemberField lastField = new CodeMemberField(fieldTypes[1], "last" + range.RangeResult().GetId().ToString() + "D");
			// The start field is always added before the last field.
			members.Add(startField);
			members.Add(lastField);
		}

		/// <summary>
		/// Write the statements that store the start and last values.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="range">the range</param>
		public static void AddDelayedStateStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			RangeNode range)
		{
			// Without an index context, two plain assignments are emitted. The return keeps the
			// indexed path from running as well.
			if (range.RangeResult().GetContext().GetLayer() == null)
			{
				CodeExpression startRef = StartFieldReference(types, range);
				CodeExpression startValue = StartValueExpression(types, range, false);
				CodeExpression lastRef = LastFieldReference(types, range);
				CodeExpression lastValue = LastValueExpression(types, range, false);
				statements.Add(types.CreateAssignment(startRef, startValue));
				statements.Add(types.CreateAssignment(lastRef, lastValue));
				return;
			}

			// DeclareArgs receives the field references with the raw int types, not the mapped
			// types used when the fields are declared.
			CodeExpression[] fieldRefs = new CodeExpression[]{ StartFieldReference(types, range), LastFieldReference(types, range) };
			CodeTypeReference[] fieldTypes = new CodeTypeReference[]{ StartType(), LastType() };
			StatementBlock block = range.RangeResult().GetContext().GetLayer().DeclareArgs(types, fieldRefs, fieldTypes);
			// References and values are built from the block's arguments. The assignments go into
			// the block so they follow its declarations, and the whole block is appended once at
			// the end.
			CodeExpression[] args = block.Expressions();
			CodeExpression startRef2 = StartFieldReference(types, args, range);
			CodeExpression startValue2 = StartValueExpression(types, args, range, false);
			CodeExpression lastRef2 = LastFieldReference(types, args, range);
			CodeExpression lastValue2 = LastValueExpression(types, args, range, false);
			block.StatementCollection().Add(types.CreateAssignment(startRef2, startValue2));
			block.StatementCollection().Add(types.CreateAssignment(lastRef2, lastValue2));
			statements.AddRange(block.Statements());
		}

		/// <summary>
		/// Write the statements that store the start and last values when the index is zero.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="index">the index</param>
		/// <param name="range">the range</param>
		public static void AddDelayedStateIndexedStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			int index,
			RangeNode range)
		{
			// Only index 0 emits statements. Any other index leaves the collection unchanged.
			if (index == 0)
			{
				if (range.RangeResult().GetContext().GetLayer() == null)
				{
					CodeExpression startRef = StartFieldReference(types, range);
					CodeExpression startValue = StartValueExpression(types, range, false);
					CodeExpression lastRef = LastFieldReference(types, range);
					CodeExpression lastValue = LastValueExpression(types, range, false);
					// This path uses CreateAssignmentValue, whereas AddDelayedStateStatements uses
					// CreateAssignment.
					statements.Add(types.CreateAssignmentValue(startRef, startValue));
					statements.Add(types.CreateAssignmentValue(lastRef, lastValue));
					return;
				}

				// DeclareAll takes no field references, unlike the DeclareArgs call in
				// AddDelayedStateStatements.
				StatementBlock block = range.RangeResult().GetContext().GetLayer().DeclareAll(types);
				CodeExpression[] args = block.Expressions();
				CodeExpression startRef2 = StartFieldReference(types, args, range);
				CodeExpression startValue2 = StartValueExpression(types, args, range, false);
				CodeExpression lastRef2 = LastFieldReference(types, args, range);
				CodeExpression lastValue2 = LastValueExpression(types, args, range, false);
				block.StatementCollection().Add(types.CreateAssignmentValue(startRef2, startValue2));
				block.StatementCollection().Add(types.CreateAssignmentValue(lastRef2, lastValue2));
				statements.AddRange(block.Statements());
			}
		}

		/// <summary>
		/// Write the initialization statements.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="range">the range</param>
		public static void AddDelayedStateInitStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			RangeNode range)
		{
			// Initialization is exactly the index 0 case.
			AddDelayedStateIndexedStatements(statements, types, options, 0, range);
		}

		/// <summary>
		/// Write the update statements.
		/// </summary>
		/// <param name="statements">the resulting statements</param>
		/// <param name="types">the simulation code types</param>
		/// <param name="options">the code generation options</param>
		/// <param name="range">the range</param>
		public static void AddDelayedStateUpdateStatements(CodeStatementCollection statements,
			SimulationCodeTypes types,
			CodeGenOptions options,
			RangeNode range)
		{
			// Without an index context, update emits nothing. With one, the context assigns the
			// plain field references, start before last.
			if (range.RangeResult().GetContext().GetLayer() != null)
			{
				statements.AddRange(range.RangeResult().GetContext().GetLayer().Assign(types, StartFieldReference(types, range)));
				statements.AddRange(range.RangeResult().GetContext().GetLayer().Assign(types, LastFieldReference(types, range)));
			}
		}

		private static CodeExpression StartFieldReference(SimulationCodeTypes types, RangeNode range)
		{
			return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "start" + range.RangeResult().GetId().ToString() + "D");
		}

		private static CodeExpression StartFieldReference(SimulationCodeTypes types, CodeExpression[] args, RangeNode range)
		{
			CodeExpression fieldRef = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "start" + range.RangeResult().GetId().ToString() + "D");
			// This dereferences the context without a null check. A range without an index context
			// would throw NullReferenceException here.
			return range.RangeResult().GetContext().GetLayer().RenderWithArgs(types, args, fieldRef);
		}

		private static CodeExpression LastFieldReference(SimulationCodeTypes types, RangeNode range)
		{
			return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "last" + range.RangeResult().GetId().ToString() + "D");
		}

		private static CodeExpression LastFieldReference(SimulationCodeTypes types, CodeExpression[] args, RangeNode range)
		{
			CodeExpression fieldRef = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "last" + range.RangeResult().GetId().ToString() + "D");
			return range.RangeResult().GetContext().GetLayer().RenderWithArgs(types, args, fieldRef);
		}

		private static CodeExpression StartValueExpression(SimulationCodeTypes types, RangeNode range, bool stored)
		{
			// With stored set to true, the field is read through MapExpression instead of
			// recomputing the range start.
			if (!stored)
			{
				return ((IRoundOperator)range.Start().GetValue().CreateExpression(types)).RenderNegated(types);
			}
			return types.MapExpression(StartFieldReference(types, range));
		}

		private static CodeExpression StartValueExpression(SimulationCodeTypes types, CodeExpression[] args, RangeNode range, bool stored)
		{
			if (!stored)
			{
				return ((IRoundOperator)range.Start().GetValue().CreateIndexedExpression(types, args)).RenderNegated(types);
			}
			return types.MapExpression(StartFieldReference(types, args, range));
		}

		private static CodeExpression LastValueExpression(SimulationCodeTypes types, RangeNode range, bool stored)
		{
			if (!stored)
			{
				return ((IRoundOperator)range.Last().GetValue().CreateExpression(types)).RenderNegated(types);
			}
			return types.MapExpression(LastFieldReference(types, range));
		}

		private static CodeExpression LastValueExpression(SimulationCodeTypes types, CodeExpression[] args, RangeNode range, bool stored)
		{
			if (!stored)
			{
				// The range last expression is built with the same arguments that address the
				// field, so value and field refer to one index.
				return ((IRoundOperator)range.Last().GetValue().CreateIndexedExpression(types, args)).RenderNegated(types);
			}
			return types.MapExpression(LastFieldReference(types, args, range));
		}

		private static CodeTypeReference StartType()
		{
			// Both fields are int. The start and last types are kept as separate methods but are
			// equal here.
			return new CodeTypeReference(typeof(int));
		}

		private static CodeTypeReference LastType()
		{
			return new CodeTypeReference(typeof(int));
		}
	}
}
