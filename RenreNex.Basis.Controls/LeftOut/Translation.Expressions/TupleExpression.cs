/*
 * Represents a possibly nested tuple literal and treats a rectangular nesting as an array whose
 * dimensions come from the nesting depth. GetSizes proposes dimensions by walking down the first
 * item at each level. isCorrectSizes then checks every branch against them, and either the sizes
 * or an empty array is cached. The value-kind builders combine those sizes into a SizeProfile.
 * They fold every leaf's kind, in row-major order, onto an empty tuple kind to get the element
 * kind of a cached ArrayKind. Tuples cannot produce code calls themselves, but ToElementwise and
 * GetElement expose the nested items in other forms.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.CodeDom;
using System.Linq;
using System.Text;
using System.Numerics;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using B;
using C;
using d;
using E;
using Constructors;
using CodeDomAdapters;

namespace Translation.Expressions
{
	public partial class TupleExpression : CompositeExpression
	{
		/// <summary>
		/// Null until first computed. Afterwards it holds the dimension lengths from outermost to
		/// innermost, or an empty array when the nesting is not rectangular.
		/// </summary>
		private int[] sizes;
		private global::CodeDomAdapters.Expression[] items;
		/// <summary>
		/// Create a new tuple with the specified items.
		/// </summary>
		public TupleExpression(params Expression[] items)
		{
			context = null;
			this.items = items;
		}

		/// <summary>
		/// Create a new tuple with the specified context and items.
		/// </summary>
		protected TupleExpression(CodeContext unit, params Expression[] items)
		{
			this.context = unit;
			this.items = items;
		}

		public override Expression Specialize(CodeContext unit)
		{
			var items2 = new Expression [items.Length];
			for (int i = 0; i < items.Length; i++) 
			{
				// Each item is replaced by its Derivative for the unit; this tuple itself is not
				// changed.
				items2[i] = items [i].Derivative (unit);
			}
			return new TupleExpression (unit, items2);
		}

		public override Expression SpecializeDeep(CodeContext unit)
		{
			var items2 = new Expression [items.Length];
			for (int i = 0; i < items.Length; i++) 
			{
				items2[i] = items [i].SpecializeDeep (unit);
			}
			return new TupleExpression (unit, items2);
		}

        public override string RenderSimulation(string prefix)
        {
            var prefix2 = prefix;

            var xs = items.Select(item1 => item1.RenderSimulation(prefix2)).ToArray();

            // Each item's script goes into one array literal, which the surrounding Bind turns
            // into Arr(0, ys).
            var text = ScriptArray.Render(xs);

            return string.Format("simulation.Bind(SimulationModule.OfArray({0}), function(ys) {{\n" +
                "  return simulation.Return(TranslationOptionModule.Arr(0, ys));\n" +
                "}})", text);
        }

		ScalarKind GetValueKind()
		{
			// The file's #define TRACE keeps this assert compiled in, so a tuple built without a
			// context trips it before the context is used below.
			Trace.Assert (this.context != null, "unit != null");

			if (this.sizes == null) 
			{
				this.sizes = this.GetSizes ();
			}

			// Empty sizes mean the nesting was ragged, so the lenient path reports the invalid
			// marker.
			if (this.sizes.Length == 0) 
			{
				return InvalidExpression.Instance;
			} 
			else 
			{
				if (this.sizeProfile == null) 
				{
					this.sizeProfile = new SizeProfile (this.sizes, this.context.GetTypeFactory ().CreateUnit ());
				}

				var vtype1 = this.makeVType (ScalarKind.EmptyTuple, this.sizes);
				if (this.cachedFormula == null) 
				{
					this.cachedFormula = new ArrayKind (vtype1, sizeProfile);
				} 
				else if (this.cachedFormula.ElementKind () != vtype1) 
				{
					this.cachedFormula = new ArrayKind (vtype1, sizeProfile);
				}

				return cachedFormula;
			}
		}

		ScalarKind GetStrictValueKind()
		{
			Trace.Assert (this.context != null, "unit != null");

			if (this.sizes == null) 
			{
				this.sizes = this.GetSizes ();
			}

			if (this.sizes.Length == 0) 
			{
				// The strict path turns a ragged nesting into an exception on this tuple instead
				// of the invalid marker.
				throw new ExpressionException (this, "Invalid sizes");
			} 
			else
			{
				if (this.sizeProfile == null) 
				{
					this.sizeProfile = new SizeProfile (this.sizes, this.context.GetTypeFactory ().CreateUnit ());
				}

				// Strict fold: a non-scalar leaf throws ExpressionException naming that leaf.
				var vtype1 = this.makeAType (ScalarKind.EmptyTuple, this.sizes);
				if (this.cachedFormula == null) 
				{
					this.cachedFormula = new ArrayKind (vtype1, sizeProfile);
				} 
				else if (this.cachedFormula.ElementKind () != vtype1) 
				{
					this.cachedFormula = new ArrayKind (vtype1, sizeProfile);
				}

				return cachedFormula;
			}
		}

		public override CodeExpressionInfo ToFormulaBlock()
		{
			return new CodeExpressionInfo (GetValueKind ());
		}

		public override CodeExpressionInfo ToStrictFormulaBlock()
		{
			return new CodeExpressionInfo (this.GetStrictValueKind ());
		}

		public override CodeExpressionResult CreateCall()
		{
			// A tuple has no call form of its own; callers needing code must go through its items,
			// for example via ToElementwise.
			throw new NotSupportedException ();
		}

		public override CodeExpressionResult CreateCall(CodeExpression[] xs)
		{
			throw new NotSupportedException ();
		}

		public override string ToString ()
		{
			var sb = new StringBuilder ();
			sb.Append ('(');
			for (int i = 0; i < items.Length; i++)
			{
				if (i > 0) {
					sb.Append(", ");
				}
				sb.Append(items[i].ToString());
			}
			sb.Append (')');
			return sb.ToString ();
		}

		public ElementwiseExpression ToDefaultElementwise()
		{
			return ToElementwise (ElementwiseMode.Direct);
		}

		public ElementwiseExpression ToElementwise(ElementwiseMode option)
        {
			var items2 = new Expression [items.Length];
			for (int i = 0; i < items.Length; i++) 
			{
				// Nested tuples are converted recursively whatever the mode, so only leaves are
				// kept as they are or wrapped in ElementWrapper; any other mode throws
				// ArgumentException.
				if (items [i] is TupleExpression) {
					items2 [i] = ((TupleExpression)items[i]).ToElementwise (option);
				} else if (option == ElementwiseMode.Direct) {
					items2 [i] = items [i];
				} else if (option == ElementwiseMode.Wrapped) {
					items2 [i] = new ElementWrapper(items[i]);
				} else {
					throw new ArgumentException();
				}
			}
			return new ElementwiseExpression(items2);
        }

		public int[] GetSizes()
		{
			if (this.sizes == null) 
			{
				this.sizes = this.getSizes0 ();
				// Example: ((1,2,3),(4,5,6)) proposes [2,3] and passes; ((1,2),(3)) proposes [2,2]
				// and fails on the second item, leaving an empty array.
				if (!this.isCorrectSizes (this.sizes)) {
					this.sizes = new int[]{};
				}
			}
			return this.sizes;
		}

		private int[] getSizes0()
		{
			return this.getSizes (0);
		}

		private int[] getSizes(int index)
		{
			// An empty tuple at any level it visits, including an inner first item, throws
			// InvalidOperationException.
			if (items.Length == 0) {
				throw new InvalidOperationException();
			}

			var ti = items[0] as TupleExpression;
			if (ti != null) {
				var sizes = ti.getSizes (index + 1);
				// The array is allocated at the deepest level with one slot per level, and each
				// level fills its own slot on the way back.
				sizes [index] = items.Length;
				return sizes;
			} 
			else {
				var sizes = new int[index + 1];
				sizes [index] = items.Length;
				return sizes;
			}
		}
		
		private bool isCorrectSizes(int[] sizes)
		{
			return this.isCorrectSizes (sizes, 0);
		}

		private bool isCorrectSizes(int[] sizes, int index)
		{
			if (items.Length != sizes [index]) 
			{
				return false;
			}

			// At the last dimension only item counts are compared; the leaves themselves are not
			// inspected.
			if (index == sizes.Length - 1) 
			{
				return true;
			} 
			else 
			{
				for (int i = 0; i < items.Length; i++) {
					var ti = items[i] as TupleExpression;
					// Above the last dimension every item must be a tuple, so a scalar mixed in
					// with tuples makes the sizes incorrect.
					if (ti == null) {
						return false;
					}
					if (!ti.isCorrectSizes(sizes, index + 1)) {
						return false;
					}
				}
				return true;
			}
		}

		public Expression GetElement(int[] indices)
		{
			return this.element (indices, 0);
		}

		private Expression element(int[] indices, int index)
		{
			// Example: GetElement([1, 2]) on ((1,2,3),(4,5,6)) takes the second row and then its
			// third item, giving 6. An index out of range throws IndexOutOfRangeException, and
			// asking a non-tuple for a deeper index throws ArgumentException.
			var x = items [indices[index]];
			if (index == indices.Length - 1) 
			{
				return x;
			} 
			else if (x is TupleExpression)
			{
				return ((TupleExpression)x).element(indices, index + 1);
			}
			else
			{
				throw new ArgumentException ();
			}
		}

		private ScalarKind makeVType(ScalarKind t, int[] sizes)
		{
			return this.makeVType (t, sizes, 0);
		}

		private ScalarKind makeVType(ScalarKind t, int[] sizes, int index)
		{
			if (index == sizes.Length - 1) 
			{
				for (int i = 0; i < items.Length; i++) 
				{
					// Leaf kinds are appended one by one to the running tuple kind, and the fold
					// stops with the invalid marker as soon as the accumulated kind is not scalar.
					if (!ScalarKind.IsScalar (t = t.Append (items [i].ToFormulaBlock ().GetKind ()))) 
					{
						return InvalidExpression.Instance;
					}
				}
			} 
			else 
			{
				for (int i = 0; i < items.Length; i++) 
				{
					// The cast relies on isCorrectSizes having confirmed that every item above the
					// last dimension is a tuple.
					t = ((TupleExpression)items [i]).makeVType (t, sizes, index + 1);
				}
			}
			return t;
		}

		private ScalarKind makeAType(ScalarKind t, int[] sizes)
		{
			return this.makeAType (t, sizes, 0);
		}

		private ScalarKind makeAType(ScalarKind t, int[] sizes, int index)
		{
			if (index == sizes.Length - 1) 
			{
				for (int i = 0; i < items.Length; i++) 
				{
					// Same fold as makeVType, but a non-scalar accumulated kind throws
					// ExpressionException at the leaf just appended.
					if (!ScalarKind.IsScalar (t = t.Append (items [i].ToFormulaBlock ().GetKind ()))) 
					{
						throw new ExpressionException (items [i], "Expected a scalar");
					}
				}
			} 
			else 
			{
				for (int i = 0; i < items.Length; i++) 
				{
					// The running kind is threaded through every subtuple in order, so leaves are
					// appended row by row.
					t = ((TupleExpression)items [i]).makeAType (t, sizes, index + 1);
				}
			}
			return t;
		}
	}
}
