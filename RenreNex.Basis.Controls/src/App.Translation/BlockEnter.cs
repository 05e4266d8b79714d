/*
 * Builds a node that enters a block from two operand expressions. Type checking comes in two
 * forms: ToDescriptor simplifies both operands and falls back to CounterDefaults.Empty when their
 * masks do not fit, while ToReference normalizes them and throws InvalidTermException instead.
 * Prepend rebuilds the node from both operands' gradients, but Append discards the operands and
 * hands the unit to a new ExpressionBuilder. No field or statement is emitted; BlockEnterBinding
 * builds bindings for both operands and passes them to EnterCodeGen. GetStatements chooses a slice
 * term or an identity block, depending on whether the bound unit is an init unit.
 */
using System;
using System.CodeDom;

using App.Blocks;
using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CacheHoldingMetrics;
using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

namespace App.Translation
{
	public class BlockEnter : ComputeNodeBase
	{
		/// <summary>
		/// The data unit bound through Prepend. It is null from the public constructor, and
		/// GetStatements treats null as not an init unit.
		/// </summary>
		private DataUnit space;
		private Expression first;
		private Expression second;

		protected BlockEnter (DataUnit m, Expression v1, Expression v2)
		{
			space = m;
			first = v1;
			second = v2;
		}

		public BlockEnter (Expression v1, Expression v2)
		{
			space = null;
			first = v1;
			second = v2;
		}

		public override CodeGenerator Append (DataUnit p)
		{
			// The operands are not carried over. The result comes entirely from a fresh
			// ExpressionBuilder appended with p.
			return new App.Blocks.ExpressionBuilder().Append (p);
		}

		public override CodeGenerator Prepend (DataUnit p)
		{
			// Both operands are transformed with Gradient on the same unit p.
			return new BlockEnter (
				p,
				first.Gradient (p),
				second.Gradient (p));
		}

		/// <summary>
		/// Lenient mask check. A named first operand with an optional second gives TaggedFull;
		/// every other pair gives CounterDefaults.Empty.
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
		/// Strict counterpart with the same success case. When a pair fails, the exception names
		/// the second operand if the first mask is boxed, and the first operand otherwise.
		/// </summary>
		private TypeMask ToProperBlock (TypeMask a, TypeMask b)
		{
			if (TypeMask.IsNamed (a) && TypeMask.IsOptional (b))
			{
				return TypeMask.TaggedFull;
			}

			if (TypeMask.IsBoxed (a))
			{
				throw new InvalidTermException (second, "Expected the second argument to be an integer decrement");
			}

			throw new InvalidTermException (first, "Expected the first argument to be a storage");
		}

		public override Marker ToDescriptor ()
		{
			return new Marker (
				ToBlock (first.Simplify ().Options (), second.Simplify ().Options ()));
		}

		public override Marker ToReference ()
		{
			return new Marker (
				ToProperBlock (first.Normalize ().Options (), second.Normalize ().Options ()));
		}

		public override string Translate (string p)
		{
			// The doubled braces come out as single literal braces in the script. The first
			// operand's result is bound to s, the second to n, and both go to EnterBlock.
			return String.Format (
				@"simulation.Bind({0}, function(s) {{
  return simulation.Bind({1}, function(n) {{
    return simulation.Return (TranslationOptionModule.EnterBlock(s, n));
  }})
}})", 
				first.Describe (p), 
				second.Describe (p));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes p)
		{
			return new BlockEnterBinding (this, p);
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes p, CodeExpression[] p_params)
		{
			return new BlockEnterBinding (this, p, p_params);
		}

		public override void EmitMember (CodeTypeMemberCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			/// do not create a storage
		}

		public override void EmitStatements (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
			/// do not create a storage
		}

		public override void EmitStatementsAt (CodeStatementCollection s,
			SimulationCodeTypes p, CodeGenOptions L, int k)
		{
			/// do not create a storage
		}

		public override void EmitInitialization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		public override void EmitFinalization (CodeStatementCollection s, SimulationCodeTypes p, CodeGenOptions L)
		{
		}

		public override Expression GetStatements ()
		{
			// A node with no unit, or with a unit that is not an init unit, evaluates as a
			// SliceTerm over both operands. Only a node bound to an init unit gives an
			// IdentityBlock.
			if (space == null || !space.IsInitUnit ())
			{
				return new App.Evaluation.SliceTerm (first, second);
			}
			return new IdentityBlock ();
		}

		public override string ToString ()
		{
			return "Block.enter(" + first + ", " + second + ")";
		}

		/// <summary>
		/// The constructors cast the operand bindings to ValueWrapper and IRoundOperator. An
		/// operand whose binding is of another type throws InvalidCastException.
		/// </summary>
		protected class BlockEnterBinding :
			ISubtractOperator, ICodeGenerator
		{
			private ValueWrapper fA;
			private IRoundOperator second;

			public BlockEnterBinding (BlockEnter p, SimulationCodeTypes v)
			{
				fA = (ValueWrapper)p.first.CreateExpression (v);
				second = (IRoundOperator)p.second.CreateExpression (v);
			}

			/// <summary>
			/// The same index parameters go to both operands, so they are indexed alike.
			/// </summary>
			public BlockEnterBinding (BlockEnter p, SimulationCodeTypes v, CodeExpression[] y)
			{
				fA = (ValueWrapper)p.first.CreateIndexedExpression (v, y);
				second = (IRoundOperator)p.second.CreateIndexedExpression (v, y);
			}

			public virtual CodeExpression Render (SimulationCodeTypes p)
			{
				return EnterCodeGen.BuildEnterExpression (p, fA, second);
			}
		}
	}
}
