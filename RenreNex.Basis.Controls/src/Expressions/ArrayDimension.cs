using System;
using System.CodeDom;
using CodeDomAdapters;
using Core;
using ModelGraph;
using CacheMetricExpressions;
using CacheHoldingMetrics;
using Model;
using Random;

namespace Expressions
{
	/// <summary>
	/// Represents the length, low or high bound of an array by the specified dimension
	/// </summary>
	public partial class ArrayDimension : App.Expressions.SamplingTermBase
	{
		private global::ModelGraph.TypeMask arrayType;
		private int dimension;
		private global::ModelGraph.Tag kind;
		private global::CodeDomAdapters.Expression array;
		/// <summary>
		/// Creates a new expression
		/// </summary>
		public ArrayDimension(Expression source, Tag tag, int index)
		{
			// dimension is zero-based; its validity is checked against the array type only during
			// type inference, not here.
			array = source;
			kind = tag;
			dimension = index;
		}

		/// <summary>
		/// Reinterprets all expressions in the specified evaluation context by the given rule
		/// </summary>
		/// <returns>A new expression</returns>
		public override Expression Derivative(DataUnit unit)
		{
			return new ArrayDimension(array.Derivative(unit), kind, dimension);
		}

		/// <summary>
		/// Transforms the specified evaluation context one time during processing a parent expression before the child expression processing.
		/// </summary>
		/// <returns>A new expression</returns>
		public override Expression Gradient(DataUnit unit)
		{
			// Gradient rebuilds through array.Derivative, not array.Gradient, so the inner
			// expression is reinterpreted rather than only transformed.
			return new ArrayDimension(array.Derivative(unit), kind, dimension);
		}

		/// <summary>
		/// Lenient check used by Simplify: invalid dimensions give an undefined type instead of
		/// failing. It also records arrayType, which code generation reads later.
		/// </summary>
		private TypeMask InferType(TypeMask type)
		{
			arrayType = type;
			if (arrayType is ArrayValueType)
			{
				// Valid dimensions run from 0 to Rank - 1; for rank 2, dimensions 0 and 1 pass and
				// 2 or -1 fall back.
				if (dimension >= 0 && ((ArrayValueType) arrayType).HasMarked().Rank() - 1 >= dimension)
				{
					return TypeMask.SizedNested;
				}
				else
				{
					return CounterDefaults.Undefined;
				}
			}
			else if (arrayType is RangeValueType)
			{
				// A range has a single dimension, so only index 0 is meaningful.
				if (dimension == 0)
				{
					if (arrayType.HasNested())
					{
						return TypeMask.SizedNested;
					}
					else
					{
						return TypeMask.Sized;
					}
				}
				else
				{
					return CounterDefaults.Undefined;
				}
			}
			else
			{
				return CounterDefaults.Undefined;
			}
		}

		/// <summary>
		/// Strict twin of InferType: the same rules, but invalid input throws. Both must accept
		/// exactly the same cases.
		/// </summary>
		private TypeMask CheckType(TypeMask type)
		{
			arrayType = type;
			if (arrayType is ArrayValueType)
			{
				if (dimension < 0 || ((ArrayValueType) arrayType).HasMarked().Rank() - 1 < dimension)
				{
					throw new InvalidTermException(this, "Invalid array dimension");
				}
				else
				{
					return TypeMask.SizedNested;
				}
			}
			else if (arrayType is RangeValueType)
			{
				if (dimension == 0)
				{
					if (arrayType.HasNested())
					{
						return TypeMask.SizedNested;
					}
					else
					{
						return TypeMask.Sized;
					}
				}
				else
				{
					throw new InvalidTermException(this, "Invalid range dimension");
				}
			}
			else
			{
				// A non-array, non-range source is blamed on the array term itself, not on this
				// expression.
				throw new InvalidTermException(array, "Expected an array or range");
			}
		}

		/// <summary>
		/// Gets the type marker of the expression, falling back to a default type for invalid dimensions.
		/// </summary>
		/// <returns>Data type specification object</returns>
		public override Marker Simplify()
		{
			// Simplify and Normalize both overwrite arrayType, so one of them must run before code
			// is rendered.
			return new Marker(InferType(array.Simplify().Options()));
		}

		/// <summary>
		/// Gets the type marker of the expression, throwing for invalid dimensions.
		/// </summary>
		/// <returns>Data type specification object</returns>
		public override Marker Normalize()
		{
			return new Marker(CheckType(array.Normalize().Options()));
		}

		/// <summary>
		/// Returns the script text of the expression.
		/// </summary>
		/// <param name="modelName">The name passed to the nested expression.</param>
		/// <returns>The script text.</returns>
		public override string Describe(string modelName)
		{
			// The accessor text binds the evaluated array to x; the dimension number is written
			// literally into the script.
			return string.Format("simulation.Bind({0}, function(x) {{ return {1}; }})", array.Describe(modelName), DescribeAccessor());
		}

		private string DescribeAccessor()
		{
			switch (kind)
			{
				case Tag.Value0:
					// Value0, Value1 and Value2 select length, low bound and high bound, matching
					// ToString and RenderNegated.
					return string.Format("simulation.Return(TranslationOptionModule.LengthByDim(x, {0}))", dimension);
				case Tag.Value1:
					return string.Format("simulation.Return(TranslationOptionModule.LowByDim(x, {0}))", dimension);
				case Tag.Value2:
					return string.Format("simulation.Return(TranslationOptionModule.HighByDim(x, {0}))", dimension);
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Compiles the expression so that the evaluation model can run it when needed.
		/// </summary>
		/// <param name="codeTypes">The code types of the evaluation model.</param>
		/// <returns>The compiled expression that can be run when needed by the evaluation model.</returns>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
		{
			return new ArrayDimensionExpression(this, codeTypes);
		}

		/// <summary>
		/// Compiles the expression so that the evaluation model can run it when needed.
		/// </summary>
		/// <param name="codeTypes">The code types of the evaluation model.</param>
		/// <param name="arguments">An array of code expressions.</param>
		/// <returns>The compiled expression.</returns>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes codeTypes, CodeExpression[] arguments)
		{
			return new ArrayDimensionExpression(this, codeTypes, arguments);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			switch (kind)
			{
				case Tag.Value0:
					return "length (" + array + ", " + dimension + ")";
				case Tag.Value1:
					return "low (" + array + ", " + dimension + ")";
				case Tag.Value2:
					return "high (" + array + ", " + dimension + ")";
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Generates the code of the array length or bound.
		/// </summary>
		protected partial class ArrayDimensionExpression : IRoundOperator, ICodeGenerator
		{
			private System.CodeDom.CodeExpression[] arguments;
			private global::Expressions.ArrayDimension owner;
			/// <summary>
			/// Creates an instance of the class with the specified owner and code types.
			/// </summary>
			/// <param name="owner">The owning expression.</param>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			public ArrayDimensionExpression(ArrayDimension owner, SimulationCodeTypes codeTypes) : this(owner, codeTypes, null)
			{
			}

			/// <summary>
			/// Creates an instance of the class with the specified parameters.
			/// </summary>
			public ArrayDimensionExpression(ArrayDimension owner, SimulationCodeTypes codeTypes, CodeExpression[] arguments)
			{
				this.owner = owner;
				this.arguments = arguments;
			}

			/// <summary>
			/// With arguments the source is compiled as indexed, so the range is read for the same
			/// index as this expression.
			/// </summary>
			private ICodeGenerator CompileSource(SimulationCodeTypes codeTypes)
			{
				if (arguments == null)
				{
					return owner.array.CreateExpression(codeTypes);
				}
				else
				{
					return owner.array.CreateIndexedExpression(codeTypes, arguments);
				}
			}

			/// <summary>
			/// Gets the code expression of the length or bound.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression RenderNegated(SimulationCodeTypes codeTypes)
			{
				// Relies on arrayType set during type checking; before that it is unset and the
				// final branch throws.
				if (owner.arrayType is ArrayValueType)
				{
					IExpressionNode dimensions = ((ArrayValueType) owner.arrayType).HasMarked();
					switch (owner.kind)
					{
						case Tag.Value0:
							return dimensions.RenderSigned(codeTypes, owner.dimension);
						case Tag.Value1:
							return dimensions.Render(codeTypes, owner.dimension);
						case Tag.Value2:
							return dimensions.RenderIndexed(codeTypes, owner.dimension);
						default:
							throw new InvalidOperationException();
					}
				}
				else if (owner.arrayType is RangeValueType)
				{
					// For ranges the bounds come from the compiled source at run time, and the
					// cast assumes a range generator yields an IComparisonOperator.
					IComparisonOperator range = (IComparisonOperator) this.CompileSource(codeTypes);
					switch (owner.kind)
					{
						case Tag.Value0:
							return this.CreateLength(codeTypes, range);
						case Tag.Value1:
							return range.Render(codeTypes);
						case Tag.Value2:
							return range.RenderInverted(codeTypes);
						default:
							throw new InvalidOperationException();
					}
				}
				else
				{
					throw new InvalidOperationException();
				}
			}

			/// <summary>
			/// Gets the code expression converted to a double value.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression Render5(SimulationCodeTypes codeTypes)
			{
				return ConvertHelper.ToDouble(this.RenderNegated(codeTypes));
			}

			/// <summary>
			/// Gets the code expression converted to a boolean value.
			/// </summary>
			/// <param name="codeTypes">The code types of the evaluation model.</param>
			/// <returns>The code expression.</returns>
			public virtual CodeExpression RenderAlt(SimulationCodeTypes codeTypes)
			{
				return ConvertHelper.ToBoolean(this.RenderNegated(codeTypes));
			}

			/// <summary>
			/// Inclusive length: high - low + 1, so a range 3..7 has length 5, and an empty range
			/// with high = low - 1 gives 0.
			/// </summary>
			private CodeExpression CreateLength(SimulationCodeTypes codeTypes, IComparisonOperator range)
			{
				CodeExpression low = range.Render(codeTypes);
				CodeExpression high = range.RenderInverted(codeTypes);
				CodeExpression one = new CodePrimitiveExpression(1);
				return new CodeBinaryOperatorExpression(new CodeBinaryOperatorExpression(high, CodeBinaryOperatorType.Subtract, low), CodeBinaryOperatorType.Add, one);
			}
		}
	}
}
