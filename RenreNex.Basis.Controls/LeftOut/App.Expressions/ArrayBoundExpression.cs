/*
 * Implements length, low and high queries over one dimension of an array or of a range. Type
 * checking through ResultKind or RequireKind classifies the inner operand's shape, stores it in
 * the operand field and yields an integer shape, nothing or an error. Script output wraps the
 * inner script in a simulation.Bind callback. The nested ArrayBoundCodeBuilder later reads the
 * stored shape to decide whether bounds come from the array shape itself or from the range's own
 * code builder. Because of that shared field, a type query must run on an instance before its code
 * builder is used.
 */
using System;
using System.CodeDom;

namespace App.Expressions
{
	/// <summary>
	/// Functions that return the length, the first or the last valid index by the specified dimension.
	/// </summary>
	/// <remarks>
	/// length (expr, int), low (expr, int) or high (expr, int).
	/// </remarks>
	public class ArrayBoundExpression : global::Expressions.ComputedExpression
	{
		private global::ExpressionTree.Operand inner;
		private global::a.ArrayBoundKind kind;
		/// <summary>
		/// Zero-based dimension index. Arrays accept 0 up to their rank minus one, and ranges
		/// accept only 0.
		/// </summary>
		private int dimension;
		/// <summary>
		/// Shape stored by the last CheckShape or RequireShape call. It is null until a type query
		/// runs, and in that case BuildValue matches neither branch and throws
		/// InvalidOperationException.
		/// </summary>
		private global::ExpressionSemantics.ActionShape operand;

		public ArrayBoundExpression(global::ExpressionTree.Operand inner, global::a.ArrayBoundKind kind, int dimension)
		{
			this.inner = inner;
			this.kind = kind;
			this.dimension = dimension;
		}
		
		#pragma warning disable 1591
		public override global::ExpressionTree.Operand Translate(global::ExpressionSemantics.EvalContext unit)
		{
			// Translation keeps kind and dimension and only translates the operand, so the fresh
			// instance starts with no stored shape.
			return new ArrayBoundExpression (inner.Translate (unit), kind, dimension);
		}
		public override global::ExpressionTree.Operand TranslateDirect(global::ExpressionSemantics.EvalContext unit)
		{
			return new ArrayBoundExpression (inner.TranslateDirect (unit), kind, dimension);
		}
		#pragma warning restore 1591
		
		/// <summary>
		/// Lenient check used by ResultKind, which returns ComputationNothing instead of throwing.
		/// For an array of rank 2, dimensions 0 and 1 pass, while 2 fails because Rank() - 1 = 1
		/// &lt; 2. A range passes only dimension 0, and its result is DynamicInteger when the range
		/// shape is not pure.
		/// </summary>
		private global::ExpressionSemantics.ActionShape CheckShape(global::ExpressionSemantics.ActionShape shape)
		{
			operand = shape;
			if (operand is global::C.ArrayShape)
			{
				if (dimension < 0 || ((global::C.ArrayShape)operand).Bounds().Rank() - 1 < dimension)
				{
					return global::ExpressionTree.ComputationNothing.Instance;
				}
				return global::ExpressionSemantics.ActionShape.Integer;
			}
			else if (operand is global::C.ComputationFactory)
			{
				if (dimension == 0)
				{
					if (!operand.IsPure())
					{
						return global::ExpressionSemantics.ActionShape.DynamicInteger;
					}
					return global::ExpressionSemantics.ActionShape.Integer;
				}
				return global::ExpressionTree.ComputationNothing.Instance;
			}
			else
			{
				return global::ExpressionTree.ComputationNothing.Instance;
			}
		}
		
		/// <summary>
		/// Makes the same decisions as CheckShape, but each rejected case throws a
		/// CompilationError. The last error points at inner rather than at this expression, because
		/// inner's shape is neither an array nor a range.
		/// </summary>
		private global::ExpressionSemantics.ActionShape RequireShape(global::ExpressionSemantics.ActionShape shape)
		{
			operand = shape;
			if (operand is global::C.ArrayShape)
			{
				if (dimension < 0 || ((global::C.ArrayShape)operand).Bounds().Rank() - 1 < dimension)
				{
					throw new global::ExpressionCompilation.CompilationError(this, "Invalid array dimension");
				}
				return global::ExpressionSemantics.ActionShape.Integer;
			}
			else if (operand is global::C.ComputationFactory)
			{
				if (dimension == 0)
				{
					if (!operand.IsPure())
					{
						return global::ExpressionSemantics.ActionShape.DynamicInteger;
					}
					return global::ExpressionSemantics.ActionShape.Integer;
				}
				throw new global::ExpressionCompilation.CompilationError(this, "Invalid range dimension");
			}
			else
			{
				throw new global::ExpressionCompilation.CompilationError(inner, "Expected an array or range");
			}
		}
		
		#pragma warning disable 1591
		public override global::ExpressionSemantics.TypeRef ResultKind()
		{
			return new global::ExpressionSemantics.TypeRef(CheckShape(inner.ResultKind().Shape()));
		}
		
		public override global::ExpressionSemantics.TypeRef RequireKind()
		{
			return new global::ExpressionSemantics.TypeRef(RequireShape(inner.RequireKind().Shape()));
		}
		
		public override string ToScript(string s)
		{
			// Doubled braces are literal braces for string.Format, so the result reads
			// simulation.Bind(<inner script>, function(x) { return <BindBody>; }).
			return string.Format("simulation.Bind({0}, function(x) {{ return {1}; }})", inner.ToScript(s), BindBody());
		}
		#pragma warning restore 1591
		
		/// <summary>
		/// Picks the run-time helper for the kind and writes the dimension in as a literal. An
		/// ArrayBoundKind outside the three cases throws InvalidOperationException, as ToString
		/// also does.
		/// </summary>
		private string BindBody()
		{
			switch (kind)
			{
				case global::a.ArrayBoundKind.Length:
				{
					return string.Format("simulation.Return(TranslationOptionModule.LengthByDim(x, {0}))", dimension);
				}
				case global::a.ArrayBoundKind.Low:
				{
					return string.Format("simulation.Return(TranslationOptionModule.LowByDim(x, {0}))", dimension);
				}
				case global::a.ArrayBoundKind.High:
				{
					return string.Format("simulation.Return(TranslationOptionModule.HighByDim(x, {0}))", dimension);
				}
				default:
				{
					throw new System.InvalidOperationException();
				}
			}
		}
		
		#pragma warning disable 1591
		public override global::CodeExpressions.ValueExpression CreateCodeExpression()
		{
			return new ArrayBoundExpression.ArrayBoundCodeBuilder(this);
		}
		
		public override global::CodeExpressions.ValueExpression CreateCodeExpression(CodeExpression[] e)
		{
			return new ArrayBoundExpression.ArrayBoundCodeBuilder(this, e);
		}
		#pragma warning restore 1591
		
		public override string ToString()
		{
			switch (kind)
			{
				case global::a.ArrayBoundKind.Length:
				{
					return "length (" + inner + ", " + dimension.ToString() + ")";
				}
				case global::a.ArrayBoundKind.Low:
				{
					return "low (" + inner + ", " + dimension.ToString() + ")";
				}
				case global::a.ArrayBoundKind.High:
				{
					return "high (" + inner + ", " + dimension.ToString() + ")";
				}
				default:
				{
					throw new System.InvalidOperationException();
				}
			}
		}
		
		/// <summary>
		/// Builds the code of the bound function.
		/// </summary>
		protected class ArrayBoundCodeBuilder : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression
		{
			private ArrayBoundExpression owner;
			/// <summary>
			/// Arguments forwarded to inner's code builder. A null value selects the parameterless
			/// CreateCodeExpression overload in InnerBuilder.
			/// </summary>
			private CodeExpression[] arguments;

			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public ArrayBoundCodeBuilder(ArrayBoundExpression owner) : this(owner, null)
			{
			}

			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public ArrayBoundCodeBuilder(ArrayBoundExpression owner, CodeExpression[] arguments)
			{
				this.owner = owner;
				this.arguments = arguments;
			}

			private global::CodeExpressions.ValueExpression InnerBuilder()
			{
				if (arguments == null)
				{
					return owner.inner.CreateCodeExpression();
				}
				return owner.inner.CreateCodeExpression(arguments);
			}

			#pragma warning disable 1591
			/// <summary>
			/// For an array shape, the bound comes from the shape's ArrayBounds alone, without
			/// building inner's code. For a range, inner's builder must be a
			/// d.RangeExpressionBuilder, or the cast throws InvalidCastException. Any other stored
			/// shape, including none, throws InvalidOperationException.
			/// </summary>
			public virtual CodeExpression BuildValue()
			{
				if (owner.operand is global::C.ArrayShape)
				{
					global::a.ArrayBounds bounds = ((global::C.ArrayShape)owner.operand).Bounds();
					switch (owner.kind)
					{
						case global::a.ArrayBoundKind.Length:
							return bounds.Length(owner.dimension);
						case global::a.ArrayBoundKind.Low:
							return bounds.Low(owner.dimension);
						case global::a.ArrayBoundKind.High:
							return bounds.High(owner.dimension);
						default:
							throw new System.InvalidOperationException();
					}
				}
				if (owner.operand is global::C.ComputationFactory)
				{
					global::d.RangeExpressionBuilder range = (global::d.RangeExpressionBuilder)InnerBuilder();
					switch (owner.kind)
					{
						case global::a.ArrayBoundKind.Length:
							return LengthOf(range);
						case global::a.ArrayBoundKind.Low:
							return range.BuildLow();
						case global::a.ArrayBoundKind.High:
							return range.BuildHigh();
						default:
							throw new System.InvalidOperationException();
					}
				}
				throw new System.InvalidOperationException();
			}

			/// <summary>
			/// Left and Right reuse BuildValue and only wrap it with the matching B.Moments call.
			/// </summary>
			public virtual CodeExpression BuildLeft()
			{
				return global::B.Moments.Left(BuildValue());
			}

			public virtual CodeExpression BuildRight()
			{
				return global::B.Moments.Right(BuildValue());
			}
			#pragma warning restore 1591

			/// <summary>
			/// A range's length counts both ends as (high - low) + 1. So low 1 and high 5 give 5,
			/// and low 3 with high 3 gives 1.
			/// </summary>
			private CodeExpression LengthOf(global::d.RangeExpressionBuilder range)
			{
				CodeExpression low = range.BuildLow();
				CodeExpression high = range.BuildHigh();
				CodeExpression one = new CodePrimitiveExpression(1);
				return new CodeBinaryOperatorExpression(
					new CodeBinaryOperatorExpression(high, CodeBinaryOperatorType.Subtract, low),
					CodeBinaryOperatorType.Add, one);
			}
		}
	}
}
