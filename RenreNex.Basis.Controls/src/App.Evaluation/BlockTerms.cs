/*
 * Defines three expression terms that take part in evaluation through their Derivative and
 * Gradient overrides. AdvanceBlockTerm and AssembleBlockTerm each keep a static counter of their
 * own. Each Gradient call takes the next number from it to name a fresh scope, looks up that
 * scope's "(value)" unit and registers it as an input of the requesting unit. It then stores a
 * block wrapper in that unit and returns a MapReference to it, while Derivative defers to
 * IdentityBlock. SubscriptedTerm pairs a body expression with ranges and with subscripts given
 * either as names or as unit keys. Its Derivative and Gradient turn it into an array query, and
 * its Transform family rebuilds it after combining bodies whose subscripts match.
 */
using System;
using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using App.Expressions;
using App.Streams;
using ModelExpressions;
using App.Translation;
using Scoping;

namespace App.Evaluation
{
	public partial class AdvanceBlockTerm : global::App.Expressions.ComputationFunction
	{
		/// <summary>
		/// Shared by every AdvanceBlockTerm instance. The static constructor sets it to 1, and each
		/// Gradient call reads it and then bumps it, so successive calls get successive numbers.
		/// </summary>
		private static long counter;
		/// <summary>
		/// The expression that Gradient wraps into an AdvanceBlock and that ToString prints;
		/// Derivative does not use it.
		/// </summary>
		private global::CodeDomAdapters.Expression block;
		public AdvanceBlockTerm(global::CodeDomAdapters.Expression block)
		{
			this.block = block;
		}
		/// <summary>
		/// Ignores the wrapped block and returns whatever a fresh IdentityBlock derives for the
		/// same unit.
		/// </summary>
		public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
		{
			return new global::App.Facility.IdentityBlock().Derivative(unit);
		}
		/// <summary>
		/// Builds a uniquely numbered scope on each call. For example, with the counter at 1 the
		/// scope is named "(advance-block-1)" and the counter becomes 2, so the next call uses
		/// "(advance-block-2)".
		/// </summary>
		public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
		{
			global::ModelGraph.ChangeArgs context = unit.GetContext();
			string prefix = "(advance-block-";
			// Read-then-increment: the captured index, not the updated field, names this call's
			// scope.
			long index = global::App.Evaluation.AdvanceBlockTerm.counter;
			global::App.Evaluation.AdvanceBlockTerm.counter = index + 1L;
			global::ModelGraph.DataUnit valueUnit;
			long number = index;
			// Creates a TransactScope in the unit's context under the numbered name and takes its
			// "(value)" entry as the unit that will hold the block.
			valueUnit = new global::App.Expressions.TransactScope(context, string.Concat(prefix, number.ToString(), ")")).Value().Lookup("(value)");
			// Adds the value unit to the caller's inputs, so the caller's input set includes the
			// unit that the returned reference points to.
			unit.GetInputs().AddUnit(valueUnit);
			// Stores the block wrapped as an AdvanceBlock; the caller receives only a MapReference
			// to this unit, not the block itself.
			valueUnit.SetValue(new global::App.Translation.AdvanceBlock(this.block));
			return new global::Expressions.MapReference(valueUnit);
		}
		public override string ToString()
		{
			// Renders as "Block.advance (" followed by the block and ")". A null block gives an
			// empty argument, because of the null-conditional and string.Concat treating null as
			// empty.
			return string.Concat("Block.advance (", this.block?.ToString(), ")");
		}
		/// <summary>
		/// Runs once before the type is first used, so the first Gradient call numbers its scope 1
		/// rather than 0.
		/// </summary>
		static AdvanceBlockTerm()
		{
			global::App.Evaluation.AdvanceBlockTerm.counter = 1L;
		}
	}
	public partial class SubscriptedTerm : global::App.Expressions.ComputationFunction
	{
		/// <summary>
		/// Each constructor sets one of keys and names and leaves the other null. Every method
		/// branches on names != null to build its result in the same mode.
		/// </summary>
		private global::ModelGraph.UnitKey[] keys;
		private string[] names;
		/// <summary>
		/// Range expressions for the subscripts. They are passed unchanged to every rebuilt term
		/// and array query, and HasSameSubscripts compares them element by element with Equals.
		/// </summary>
		private global::CodeDomAdapters.Expression[] ranges;
		private global::CodeDomAdapters.Expression body;
		public SubscriptedTerm(global::CodeDomAdapters.Expression body, global::CodeDomAdapters.Expression[] ranges, string[] names)
		{
			this.body = body;
			this.ranges = ranges;
			this.names = names;
			this.keys = null;
		}
		public SubscriptedTerm(global::CodeDomAdapters.Expression body, global::CodeDomAdapters.Expression[] ranges, global::ModelGraph.UnitKey[] keys)
		{
			this.body = body;
			this.ranges = ranges;
			this.names = null;
			this.keys = keys;
		}
		/// <summary>
		/// Builds an ArrayQuery over the body and ranges with the active subscripts, adds its
		/// result root to the unit's inputs and returns a reference to that root. Gradient does the
		/// same through CreateDetached.
		/// </summary>
		public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
		{
			global::Model.ArrayQuery result = ((this.names != null) ? global::Model.ArrayQuery.Create(unit, this.body, this.ranges, this.names) : global::Model.ArrayQuery.Create(unit, this.body, this.ranges, this.keys));
			unit.GetInputs().AddUnit(result.GetResultRoot());
			return new global::Expressions.MapReference(result.GetResultRoot());
		}
		public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
		{
			global::Model.ArrayQuery result = ((this.names != null) ? global::Model.ArrayQuery.CreateDetached(unit, this.body, this.ranges, this.names) : global::Model.ArrayQuery.CreateDetached(unit, this.body, this.ranges, this.keys));
			unit.GetInputs().AddUnit(result.GetResultRoot());
			return new global::Expressions.MapReference(result.GetResultRoot());
		}
		/// <summary>
		/// Copies the body through its own Copy but hands the same ranges and subscript arrays to
		/// the new term.
		/// </summary>
		public override global::CodeDomAdapters.Expression Copy()
		{
			if (this.names != null)
			{
				return new global::App.Evaluation.SubscriptedTerm(this.body.Copy(), this.ranges, this.names);
			}
			return new global::App.Evaluation.SubscriptedTerm(this.body.Copy(), this.ranges, this.keys);
		}
		/// <summary>
		/// Lists the subscripts before the body: names {"i", "j"} with body x give "[i, j -&gt;
		/// x]". In key mode each key's ToString is printed instead.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new string[] {
				"[",
				(this.names != null) ? global::App.Evaluation.SubscriptedTerm.Join(this.names) : global::App.Evaluation.SubscriptedTerm.Join(this.keys),
				" -> ",
				this.body?.ToString(),
				"]"
			});
		}
		/// <summary>
		/// Joins with ", " between items, so an empty array gives an empty string and a single item
		/// gets no separator.
		/// </summary>
		private static string Join(string[] items)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			for (int i = 0; i < items.Length; i++)
			{
				if (i > 0)
				{
					builder.Append(", ");
				}
				builder.Append(items[i]);
			}
			return builder.ToString();
		}
		/// <summary>
		/// Same joining for unit keys, using each key's ToString.
		/// </summary>
		private static string Join(global::ModelGraph.UnitKey[] items)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			for (int i = 0; i < items.Length; i++)
			{
				if (i > 0)
				{
					builder.Append(", ");
				}
				builder.Append(items[i].ToString());
			}
			return builder.ToString();
		}
		/// <summary>
		/// Replaces the body with the given term and keeps the ranges and subscripts, so the result
		/// is that term indexed over the same subscripts.
		/// </summary>
		public override global::CodeDomAdapters.Expression Identity(global::CodeDomAdapters.Expression term)
		{
			if (this.names == null)
			{
				return new global::App.Evaluation.SubscriptedTerm(term, this.ranges, this.keys);
			}
			return new global::App.Evaluation.SubscriptedTerm(term, this.ranges, this.names);
		}
		/// <summary>
		/// Applies the operation to the body only; the ranges and subscripts carry over unchanged.
		/// </summary>
		public override global::CodeDomAdapters.Expression Transform(global::System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> operation)
		{
			if (this.names == null)
			{
				return new global::App.Evaluation.SubscriptedTerm(operation(this.body), this.ranges, this.keys);
			}
			return new global::App.Evaluation.SubscriptedTerm(operation(this.body), this.ranges, this.names);
		}
		/// <summary>
		/// Combines this body with another term's body. The other term is first brought to
		/// subscripted form. If its subscripts or ranges differ, InvalidTermException is thrown
		/// instead of a term being returned.
		/// </summary>
		public override global::CodeDomAdapters.Expression Transform2(global::System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> operation, global::CodeDomAdapters.Expression other)
		{
			global::App.Evaluation.SubscriptedTerm first = this.AsSubscripted(other);
			if (this.HasSameSubscripts(first))
			{
				if (this.names != null)
				{
					return new global::App.Evaluation.SubscriptedTerm(operation(this.body, first.body), this.ranges, this.names);
				}
				return new global::App.Evaluation.SubscriptedTerm(operation(this.body, first.body), this.ranges, this.keys);
			}
			throw new global::CacheMetricExpressions.InvalidTermException(this, "The array subscript mismatch");
		}
		/// <summary>
		/// Same as Transform2 with two other terms, each of which must match this term's subscripts
		/// and ranges.
		/// </summary>
		public override global::CodeDomAdapters.Expression Transform3(global::System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> operation, global::CodeDomAdapters.Expression other1, global::CodeDomAdapters.Expression other2)
		{
			global::App.Evaluation.SubscriptedTerm first = this.AsSubscripted(other1);
			global::App.Evaluation.SubscriptedTerm second = this.AsSubscripted(other2);
			if (this.HasSameSubscripts(first) && this.HasSameSubscripts(second))
			{
				if (this.names != null)
				{
					return new global::App.Evaluation.SubscriptedTerm(operation(this.body, first.body, second.body), this.ranges, this.names);
				}
				return new global::App.Evaluation.SubscriptedTerm(operation(this.body, first.body, second.body), this.ranges, this.keys);
			}
			throw new global::CacheMetricExpressions.InvalidTermException(this, "The array subscript mismatch");
		}
		/// <summary>
		/// Same pattern with three other terms; any single mismatch throws.
		/// </summary>
		public override global::CodeDomAdapters.Expression Transform4(global::System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> operation, global::CodeDomAdapters.Expression other1, global::CodeDomAdapters.Expression other2, global::CodeDomAdapters.Expression other3)
		{
			global::App.Evaluation.SubscriptedTerm first = this.AsSubscripted(other1);
			global::App.Evaluation.SubscriptedTerm second = this.AsSubscripted(other2);
			global::App.Evaluation.SubscriptedTerm third = this.AsSubscripted(other3);
			if (this.HasSameSubscripts(first) && this.HasSameSubscripts(second) && this.HasSameSubscripts(third))
			{
				if (this.names != null)
				{
					return new global::App.Evaluation.SubscriptedTerm(operation(this.body, first.body, second.body, third.body), this.ranges, this.names);
				}
				return new global::App.Evaluation.SubscriptedTerm(operation(this.body, first.body, second.body, third.body), this.ranges, this.keys);
			}
			throw new global::CacheMetricExpressions.InvalidTermException(this, "The array subscript mismatch");
		}
		/// <summary>
		/// Same pattern with four other terms; the bodies reach the operation in argument order
		/// after this body.
		/// </summary>
		public override global::CodeDomAdapters.Expression Transform5(global::System.Func<global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression, global::CodeDomAdapters.Expression> operation, global::CodeDomAdapters.Expression other1, global::CodeDomAdapters.Expression other2, global::CodeDomAdapters.Expression other3, global::CodeDomAdapters.Expression other4)
		{
			global::App.Evaluation.SubscriptedTerm first = this.AsSubscripted(other1);
			global::App.Evaluation.SubscriptedTerm second = this.AsSubscripted(other2);
			global::App.Evaluation.SubscriptedTerm third = this.AsSubscripted(other3);
			global::App.Evaluation.SubscriptedTerm fourth = this.AsSubscripted(other4);
			if (this.HasSameSubscripts(first) && this.HasSameSubscripts(second) && this.HasSameSubscripts(third) && this.HasSameSubscripts(fourth))
			{
				if (this.names != null)
				{
					return new global::App.Evaluation.SubscriptedTerm(operation(this.body, first.body, second.body, third.body, fourth.body), this.ranges, this.names);
				}
				return new global::App.Evaluation.SubscriptedTerm(operation(this.body, first.body, second.body, third.body, fourth.body), this.ranges, this.keys);
			}
			throw new global::CacheMetricExpressions.InvalidTermException(this, "The array subscript mismatch");
		}
		/// <summary>
		/// A SubscriptedTerm passes through unchanged. Any other term is lifted by applying it to a
		/// block reference for each subscript: with names {"i"}, a term f becomes f applied to
		/// reference i under subscript i. The lifted term shares this term's ranges and subscript
		/// array, so it matches this term in HasSameSubscripts.
		/// </summary>
		private global::App.Evaluation.SubscriptedTerm AsSubscripted(global::CodeDomAdapters.Expression term)
		{
			if (term is global::App.Evaluation.SubscriptedTerm)
			{
				return (global::App.Evaluation.SubscriptedTerm)term;
			}
			if (this.names != null)
			{
				global::ModelExpressions.BlockReference[] nameReferences = System.Linq.Enumerable.ToArray<global::ModelExpressions.BlockReference>(System.Linq.Enumerable.Select<string, global::ModelExpressions.BlockReference>(this.names, name => new global::ModelExpressions.BlockReference(name)));
				return new global::App.Evaluation.SubscriptedTerm(new global::ModelExpressions.ApplyExpression(term, nameReferences), this.ranges, this.names);
			}
			global::ModelExpressions.BlockReference[] keyReferences = System.Linq.Enumerable.ToArray<global::ModelExpressions.BlockReference>(System.Linq.Enumerable.Select<global::ModelGraph.UnitKey, global::ModelExpressions.BlockReference>(this.keys, key => new global::ModelExpressions.BlockReference(key)));
			return new global::App.Evaluation.SubscriptedTerm(new global::ModelExpressions.ApplyExpression(term, keyReferences), this.ranges, this.keys);
		}
		/// <summary>
		/// True when other is non-null and its names, keys and ranges all pass ArraysEqual. A
		/// names-mode term never matches a keys-mode term, because its names array is non-null
		/// while the other's is null.
		/// </summary>
		private bool HasSameSubscripts(global::App.Evaluation.SubscriptedTerm other)
		{
			return other != null && global::App.Evaluation.SubscriptedTerm.ArraysEqual<string>(this.names, other.names) && global::App.Evaluation.SubscriptedTerm.ArraysEqual<global::ModelGraph.UnitKey>(this.keys, other.keys) && global::App.Evaluation.SubscriptedTerm.ArraysEqual<global::CodeDomAdapters.Expression>(this.ranges, other.ranges);
		}
		/// <summary>
		/// Null-aware comparison, element by element. Two null arrays are equal and one null array
		/// is not, lengths must match, and a null element matches only null while others use
		/// Equals. For example, {"i","j"} against {"i","j"} gives true, and {"i"} against {"i","j"}
		/// gives false on length.
		/// </summary>
		private static bool ArraysEqual<TItem>(TItem[] left, TItem[] right)
		{
			if (left == null)
			{
				return right == null;
			}
			if (right == null)
			{
				return false;
			}
			if (left.Length != right.Length)
			{
				return false;
			}
			for (int i = 0; i < left.Length; i++)
			{
				if (left[i] == null)
				{
					if (right[i] != null)
					{
						return false;
					}
				}
				else if (!left[i].Equals(right[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
	public partial class AssembleBlockTerm : global::App.Expressions.ComputationFunction
	{
		/// <summary>
		/// Kept apart from AdvanceBlockTerm's counter, so both classes can produce scopes numbered
		/// 1, told apart by their prefixes.
		/// </summary>
		private static long counter;
		private global::CodeDomAdapters.Expression block;
		public AssembleBlockTerm(global::CodeDomAdapters.Expression block)
		{
			this.block = block;
		}
		/// <summary>
		/// As in AdvanceBlockTerm, derivation ignores the block and defers to IdentityBlock.
		/// </summary>
		public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
		{
			return new global::App.Facility.IdentityBlock().Derivative(unit);
		}
		/// <summary>
		/// Uses the same numbering scheme as AdvanceBlockTerm.Gradient with the prefix
		/// "(assemble-block-". The scope comes from a ValueNode rather than a TransactScope, and
		/// the stored value is an AssembleBlock.
		/// </summary>
		public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
		{
			global::ModelGraph.ChangeArgs context = unit.GetContext();
			string prefix = "(assemble-block-";
			long index = global::App.Evaluation.AssembleBlockTerm.counter;
			global::App.Evaluation.AssembleBlockTerm.counter = index + 1L;
			global::ModelGraph.DataUnit valueUnit;
			long number = index;
			valueUnit = new global::Models.ValueNode(context, string.Concat(prefix, number.ToString(), ")")).Value().Lookup("(value)");
			unit.GetInputs().AddUnit(valueUnit);
			valueUnit.SetValue(new global::App.Translation.AssembleBlock(this.block));
			return new global::Expressions.MapReference(valueUnit);
		}
		public override string ToString()
		{
			// Unlike AdvanceBlockTerm's rendering, there is no space before the opening
			// parenthesis.
			return string.Concat("Block.assemble(", this.block?.ToString(), ")");
		}
		static AssembleBlockTerm()
		{
			global::App.Evaluation.AssembleBlockTerm.counter = 1L;
		}
	}
}
