/*
 * Represents a nested tuple of operands as a rectangular array and works out its shape and element
 * type. Translate and TranslateDirect rebuild the tuple with every item translated and record the
 * unit in bor, which the type methods assert is set. GetShape reads the sizes along the first
 * items and keeps them only if every level of nesting matches. The shape then drives CombineTypes
 * or CombineStrictTypes, which fold all leaf item types into one type cached with the shape.
 * ElementAt and ExpandBy walk the same nesting to fetch one item or convert the tuple to a
 * VectorBlock.
 */
using System;
using System.CodeDom;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace BlockExpressions
{
	/// <summary>Represents an array.</summary>
	public partial class TupleBlock : global::Expressions.ComputedExpression
	{
		/// <summary>
		/// Null when built by the public constructor, so ResolveType and ResolveStrictType only
		/// work on tuples returned by Translate or TranslateDirect.
		/// </summary>
		private global::ExpressionSemantics.EvalContext bor;
		/// <summary>
		/// Cached sizes per nesting level; an empty array marks a tuple whose nesting is not
		/// rectangular.
		/// </summary>
		private int[] bov;
		private ExpressionTree.Operand[] bos;
		/// <summary>Initializes a new instance of the class.</summary>
		/// <param name="items">An array of items.</param>
		public TupleBlock(params global::ExpressionTree.Operand[] items)
		{
			this.bor = null;
			this.bos = items;
		}

		/// <summary>Initializes a new instance of the class.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		/// <param name="items">An array of items.</param>
		protected TupleBlock(
			ExpressionSemantics.EvalContext env,
			params global::ExpressionTree.Operand[] items)
		{
			this.bor = env;
			this.bos = items;
		}
		
		/// <summary>Closes the expression returning an identical expression
		/// that has no free variables.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		public override global::ExpressionTree.Operand Translate(ExpressionSemantics.EvalContext env)
		{
			global::ExpressionTree.Operand[] items = new global::ExpressionTree.Operand[this.bos.Length];
			for (int index = 0; index < this.bos.Length; index++)
			{
				// Translate uses each item's G, while TranslateDirect below uses g; both keep the
				// item order and count.
				items[index] = this.bos[index].G(env);
			}
			return new TupleBlock(env, items);
		}

		/// <summary>Unpack the expression.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		public override global::ExpressionTree.Operand TranslateDirect(ExpressionSemantics.EvalContext env)
		{
			global::ExpressionTree.Operand[] items = new global::ExpressionTree.Operand[this.bos.Length];
			for (int index = 0; index < this.bos.Length; index++)
			{
				items[index] = this.bos[index].g(env);
			}
			return new TupleBlock(env, items);
		}

		/// <summary>Prepares the environment for the translation.</summary>
		/// <param name="prefix">The prefix used for translation.</param>
		public override string ToScript(string prefix)
		{
			string[] items = (from item in this.bos select item.a(prefix)).ToArray();
			string list = global::a.TextHelpers.A(items);
			// Lists the translated items in order, turns them into an array in the script and
			// returns it through TranslationOptionModule.Arr with 0 as its first argument.
			return string.Format("simulation.Bind(SimulationModule.OfArray({0}), function(ys) {{\n  return simulation.Return(TranslationOptionModule.Arr(0, ys));\n}})", list);
		}
		
		private ExpressionSemantics.ActionShape ResolveType()
		{
			Trace.Assert(this.bor != null, "unit != null");
			if (this.bov == null)
			{
				this.bov = this.GetShape();
			}
			// An empty shape means GetShape rejected the nesting, so no element type is formed.
			if (this.bov.Length == 0)
			{
				return global::ExpressionTree.ComputationNothing.a;
			}
			if (this.bot == null)
			{
				this.bot = new global::Expressions.ShapeInfo(this.bov,
					this.bor.T().i());
			}
			// Folds every leaf item type into one, starting from ActionShape.apz.
			ExpressionSemantics.ActionShape itemType = this.CombineTypes(global::ExpressionSemantics.ActionShape.apz, this.bov);
			// The cached type is rebuilt only when the folded item type differs from the cached
			// one, so repeated queries return the same object.
			if (this.bou == null)
			{
				this.bou = new global::C.MemoizedValue(itemType, this.bot);
			}
			else if (this.bou.B() != itemType)
			{
				this.bou = new global::C.MemoizedValue(itemType, this.bot);
			}
			return this.bou;
		}
		
		/// <summary>Get the expression type.</summary>
		public override ExpressionSemantics.TypeRef ResultKind()
		{
			return new ExpressionSemantics.TypeRef(this.ResolveType());
		}
		
		private ExpressionSemantics.ActionShape ResolveStrictType()
		{
			Trace.Assert(this.bor != null, "unit != null");
			if (this.bov == null)
			{
				this.bov = this.GetShape();
			}
			// Strict form of the check above: a nesting that is not rectangular becomes a
			// compilation error instead of an empty type.
			if (this.bov.Length == 0)
			{
				throw new global::ExpressionCompilation.CompilationError(this,
					"Invalid sizes");
			}
			if (this.bot == null)
			{
				this.bot = new global::Expressions.ShapeInfo(this.bov,
					this.bor.T().i());
			}
			ExpressionSemantics.ActionShape itemType = this.CombineStrictTypes(global::ExpressionSemantics.ActionShape.apz, this.bov);
			if (this.bou == null)
			{
				this.bou = new global::C.MemoizedValue(itemType, this.bot);
			}
			else if (this.bou.B() != itemType)
			{
				this.bou = new global::C.MemoizedValue(itemType, this.bot);
			}
			return this.bou;
		}
		
		/// <summary>Get the exclusive expression type.</summary>
		public override ExpressionSemantics.TypeRef RequireKind()
		{
			return new ExpressionSemantics.TypeRef(this.ResolveStrictType());
		}

		/// <summary>Generate a code.</summary>
		public override global::CodeExpressions.ValueExpression CreateCodeExpression()
		{
			throw new NotSupportedException();
		}

		/// <summary>Generate a code.</summary>
		public override global::CodeExpressions.ValueExpression CreateCodeExpression(CodeExpression[] arguments)
		{
			throw new NotSupportedException();
		}

		/// <summary>Return a string representation of the expression.</summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append('(');
			for (int index = 0; index < this.bos.Length; index++)
			{
				if (index > 0)
				{
					builder.Append(", ");
				}
				builder.Append(this.bos[index].ToString());
			}
			builder.Append(')');
			return builder.ToString();
		}

		/// <summary>Unpack the expression.</summary>
		public VectorBlock Expand()
		{
			return ExpandBy(global::B.ExpansionKind.A);
		}

		/// <summary>Unpack the expression.</summary>
		/// <param name="candidateTransform">Determines how to unpack the complex
		/// values assuming the argument value is a computable candidate (like Differential).</param>
		public VectorBlock ExpandBy(global::B.ExpansionKind candidateTransform)
		{
			global::ExpressionTree.Operand[] items = new global::ExpressionTree.Operand[this.bos.Length];
			for (int index = 0; index < this.bos.Length; index++)
			{
				// Nested tuples are always expanded recursively, whatever the transform; only leaf
				// items are affected by candidateTransform.
				if (this.bos[index] is TupleBlock)
				{
					items[index] = ((TupleBlock)this.bos[index]).ExpandBy(candidateTransform);
				}
				else if (candidateTransform == global::B.ExpansionKind.A)
				{
					items[index] = this.bos[index];
				}
				else if (candidateTransform == global::B.ExpansionKind.a)
				{
					items[index] = new global::F.ConstantPlan(this.bos[index]);
				}
				else
				{
					// Any expansion kind other than A or a is rejected.
					throw new ArgumentException();
				}
			}
			return new VectorBlock(items);
		}

		/// <summary>Return the array sizes.</summary>
		public int[] GetShape()
		{
			if (this.bov == null)
			{
				// ComputeSizes follows only the first item at each level, so HasShape must then
				// check all the other items against the result.
				this.bov = this.ComputeSizes();
				if (!this.HasShape(this.bov))
				{
					this.bov = new int[0];
				}
			}
			return this.bov;
		}

		private int[] ComputeSizes()
		{
			return this.ComputeSizes(0);
		}

		private int[] ComputeSizes(int depth)
		{
			// A tuple with no items has no shape, so GetShape on an empty tuple throws here.
			if (this.bos.Length == 0)
			{
				throw new InvalidOperationException();
			}
			if (this.bos[0] as TupleBlock != null)
			{
				// The innermost call allocates the array, and each outer level fills in its own
				// length on the way back; for ((a,b,c),(d,e,f)) the inner call returns [0,3] and
				// the outer sets it to [2,3].
				int[] sizes = ((TupleBlock)this.bos[0]).ComputeSizes(depth + 1);
				sizes[depth] = this.bos.Length;
				return sizes;
			}
			else
			{
				int[] sizes = new int[depth + 1];
				sizes[depth] = this.bos.Length;
				return sizes;
			}
		}

		private bool HasShape(int[] sizes)
		{
			return this.HasShape(sizes, 0);
		}

		private bool HasShape(int[] sizes, int depth)
		{
			// For ((a,b),(c)) the computed shape is [2,2]; the second inner tuple has 1 item, so
			// the check fails and GetShape stores an empty shape.
			if (this.bos.Length != sizes[depth])
			{
				return false;
			}
			// At the last level, items are not required to be non-tuples; only the item count is
			// checked.
			if (depth == sizes.Length - 1)
			{
				return true;
			}
			for (int index = 0; index < this.bos.Length; index++)
			{
				TupleBlock item = this.bos[index] as TupleBlock;
				if (item == null)
				{
					return false;
				}
				if (!item.HasShape(sizes, depth + 1))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Return the item by the specified indices.</summary>
		/// <param name="indices">The indices of the item.</param>
		public global::ExpressionTree.Operand ElementAt(int[] indices)
		{
			return this.ElementAt(indices, 0);
		}

		private global::ExpressionTree.Operand ElementAt(
			int[] indices,
			int depth)
		{
			// Indices are not range-checked, so an index outside a level raises the array's
			// IndexOutOfRangeException; for ((a,b),(c,d)) the indices [1,0] give c.
			global::ExpressionTree.Operand item = this.bos[indices[depth]];
			if (depth == indices.Length - 1)
			{
				return item;
			}
			else
			{
				if (item as TupleBlock != null)
				{
					return ((TupleBlock)item).ElementAt(indices, depth + 1);
				}
				else
				{
					// More indices than nesting levels lead here, where the item at that depth is
					// not a tuple.
					throw new ArgumentException();
				}
			}
		}
		
		private ExpressionSemantics.ActionShape CombineTypes(
			ExpressionSemantics.ActionShape candidateType,
			int[] sizes)
		{
			return this.CombineTypes(candidateType, sizes, 0);
		}
		
		private ExpressionSemantics.ActionShape CombineTypes(
			ExpressionSemantics.ActionShape candidateType,
			int[] sizes,
			int depth)
		{
			if (depth == sizes.Length - 1)
			{
				for (int index = 0; index < this.bos.Length; index++)
				{
					// Each item type is merged into the running type; the first merge that fails
					// the B test ends the fold with no type.
					if (!global::ExpressionSemantics.ActionShape.B(candidateType = candidateType.A(this.bos[index].v().A())))
					{
						return global::ExpressionTree.ComputationNothing.a;
					}
				}
			}
			else
			{
				for (int index = 0; index < this.bos.Length; index++)
				{
					// The cast relies on HasShape having confirmed that every item above the last
					// level is a tuple; the running type passes through each sub-tuple in order.
					candidateType = ((TupleBlock)this.bos[index]).CombineTypes(candidateType, sizes, depth + 1);
				}
			}
			return candidateType;
		}

		private ExpressionSemantics.ActionShape CombineStrictTypes(
			ExpressionSemantics.ActionShape candidateType,
			int[] sizes)
		{
			return this.CombineStrictTypes(candidateType, sizes, 0);
		}

		private ExpressionSemantics.ActionShape CombineStrictTypes(
			ExpressionSemantics.ActionShape candidateType,
			int[] sizes,
			int depth)
		{
			if (depth == sizes.Length - 1)
			{
				for (int index = 0; index < this.bos.Length; index++)
				{
					// Same fold as CombineTypes, but the first item whose type cannot be merged is
					// reported as a compilation error.
					if (!global::ExpressionSemantics.ActionShape.B(candidateType = candidateType.A(this.bos[index].v().A())))
					{
						throw new global::ExpressionCompilation.CompilationError(this.bos[index],
							"Expected a scalar");
					}
				}
			}
			else
			{
				for (int index = 0; index < this.bos.Length; index++)
				{
					candidateType = ((TupleBlock)this.bos[index]).CombineStrictTypes(candidateType, sizes, depth + 1);
				}
			}
			return candidateType;
		}
	}
}
