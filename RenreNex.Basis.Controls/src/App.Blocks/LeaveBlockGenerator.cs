/*
 * Models a leave block as an expression-graph node. It holds a storage operand (first), a count
 * operand (second) and an optional unit scope that only Prepend sets. Prepend makes a copy bound
 * to a unit, with both operands replaced by their Gradient results. GetStatements uses that scope
 * to pick between a LeaveBlock and an IdentityBlock. ToDescriptor checks operand types leniently
 * and ToReference strictly. Code output goes through the nested LeaveBlockBinding, and every Emit
 * hook is empty.
 */
using System;
using System.CodeDom;

using App.CodeGeneration;
using App.Facility;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CacheHoldingMetrics;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Blocks
{
	/// <summary>
	/// Leaves a storage with a storage first argument and a count second argument; it emits no
	/// storage of its own.
	/// </summary>
	public class LeaveBlockGenerator : ComputeNodeBase
	{
		/// <summary>
		/// Set only through the protected constructor; null for a term built by the public
		/// constructor, which makes GetStatements always return a LeaveBlock.
		/// </summary>
		private DataUnit space;
		private Expression first;
		private Expression second;

		/// <summary>
		/// Reached through Prepend, which passes operands that have already been run through
		/// Gradient.
		/// </summary>
		protected LeaveBlockGenerator (DataUnit m, Expression v1, Expression v2)
		{
			space = m;
			first = v1;
			second = v2;
		}

		public LeaveBlockGenerator (Expression v1, Expression v2)
		{
			space = null;
			first = v1;
			second = v2;
		}

		/// <summary>
		/// Does not extend this node; a fresh ExpressionBuilder takes the unit instead.
		/// </summary>
		public override CodeGenerator Append (DataUnit p)
		{
			return new ExpressionBuilder ().Append (p);
		}

		public override CodeGenerator Prepend (DataUnit p)
		{
			return new LeaveBlockGenerator (p, first.Gradient (p), second.Gradient (p));
		}

		/// <summary>
		/// Lenient type check: a named first operand with an optional second gives TaggedFull, and
		/// any other pair falls back to CounterDefaults.Empty instead of failing.
		/// </summary>
		private TypeMask ToBlock (TypeMask a, TypeMask b)
		{
			if (TypeMask.IsNamed (a) && TypeMask.IsOptional (b))
			{
				return TypeMask.TaggedFull;
			}
			else
			{
				return CounterDefaults.Empty;
			}
		}

		/// <summary>
		/// Strict counterpart of ToBlock with the same accepted case; every other pair throws,
		/// naming the second operand when the first is boxed and the first operand otherwise.
		/// </summary>
		private TypeMask ToProperBlock (TypeMask a, TypeMask b)
		{
			if (TypeMask.IsNamed (a) && TypeMask.IsOptional (b))
			{
				return TypeMask.TaggedFull;
			}
			if (TypeMask.IsBoxed (a))
			{
				throw new InvalidTermException (second, "Expected the second argument to be an integer increment");
			}
			throw new InvalidTermException (first, "Expected the first argument to be a storage");
		}

		public override Marker ToDescriptor ()
		{
			// The lenient check runs on Simplify results, while ToReference runs the strict check
			// on Normalize results.
			return new Marker (ToBlock (first.Simplify ().Options (), second.Simplify ().Options ()));
		}

		public override Marker ToReference ()
		{
			return new Marker (ToProperBlock (first.Normalize ().Options (), second.Normalize ().Options ()));
		}

		/// <summary>
		/// The braces are doubled because String.Format would otherwise read them as placeholders;
		/// p goes unchanged to each operand's Describe.
		/// </summary>
		public override string Translate (string p)
		{
			return String.Format (
				@"simulation.Bind({0}, function(s) {{
  return simulation.Bind({1}, function(n) {{
    return simulation.Return (TranslationOptionModule.LeaveBlock(s, n));
  }})
}})",
				first.Describe (p),
				second.Describe (p));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes p)
		{
			return new LeaveBlockBinding (this, p);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes p, CodeExpression[] p_params)
		{
			return new LeaveBlockBinding (this, p, p_params);
		}

		public override void EmitMember (CodeTypeMemberCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		public override void EmitStatements (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		public override void EmitStatementsAt (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L, int k)
		{
		}

		public override void EmitInitialization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		public override void EmitFinalization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		public override Expression GetStatements ()
		{
			// The leave is produced whenever there is no scope or the scope is not an init unit;
			// an init-unit scope gets an IdentityBlock instead.
			if (space == null || !space.IsInitUnit ())
			{
				return new LeaveBlock (first, second);
			}
			return new IdentityBlock ();
		}

		public override string ToString ()
		{
			return "Block.leave(" + first + ", " + second + ")";
		}

		/// <summary>
		/// Built once per CreateExpression or CreateIndexedExpression call; the casts throw
		/// InvalidCastException if an operand's code form is not the expected interface.
		/// </summary>
		protected class LeaveBlockBinding : ISubtractOperator, ICodeGenerator
		{
			private ValueWrapper storage;
			private IRoundOperator count;

			public LeaveBlockBinding (LeaveBlockGenerator p, SimulationCodeTypes v)
			{
				storage = (ValueWrapper)p.first.CreateExpression (v);
				count = (IRoundOperator)p.second.CreateExpression (v);
			}

			public LeaveBlockBinding (LeaveBlockGenerator p, SimulationCodeTypes v, CodeExpression[] y)
			{
				// Both operands receive the same index expressions, so they are rendered for the
				// same array element.
				storage = (ValueWrapper)p.first.CreateIndexedExpression (v, y);
				count = (IRoundOperator)p.second.CreateIndexedExpression (v, y);
			}

			public virtual CodeExpression Render (SimulationCodeTypes p)
			{
				return LeaveDelegateBuilder.BuildLeaveDelegate (p, storage, count);
			}
		}
	}
}
