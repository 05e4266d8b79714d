/*
 * Compares two scalar numbers with one of six relational operators. Type inference stores the
 * operands' types in leftType and rightType and checks that both unify with Float, giving Boolean
 * or DynamicBoolean. EmitScript nests two simulation.Bind calls so the operator sees both values
 * as a and b. The nested builder uses the stored types to pick which form of each operand's code
 * to compare, so it depends on InferType or InferStrictType having run on the same instance.
 */
using System;
using System.CodeDom;

namespace Initialization
{
	/// <summary>
	/// =, <>, <, <=, >=, >.
	/// </summary>
	/// <remarks>
	/// equal ([float/int, float/int]).
	/// notEqual ([float/int, float/int]).
	/// less ([float/int, float/int]).
	/// lessOrEqual ([float/int, float/int]).
	/// greater ([float/int, float/int]).
	/// greaterOrEqual ([float/int, float/int]).
	/// </remarks>
	public class ScalarComparison : global::App.Queueing.OperatorExpression
	{
		private global::ExpressionTree.Operand left;
		private global::a.RelationalOperatorOption opt;
		private global::ExpressionTree.Operand right;
		/// <summary>
		/// Types seen by the last InferType or InferStrictType call. They start as TypeRef.Unknown
		/// and are read by ScalarComparisonCodeBuilder.BuildRight.
		/// </summary>
		private global::ExpressionSemantics.TypeRef leftType;
		private global::ExpressionSemantics.TypeRef rightType;

		/// <summary>
		/// Creates a new comparison of the specified operands.
		/// </summary>
		public ScalarComparison(global::ExpressionTree.Operand left, global::a.RelationalOperatorOption opt, global::ExpressionTree.Operand right)
		{
			this.leftType = global::ExpressionSemantics.TypeRef.Unknown;
			this.rightType = global::ExpressionSemantics.TypeRef.Unknown;
			this.left = left;
			this.opt = opt;
			this.right = right;
		}
		
		#pragma warning disable 1591
		public override global::ExpressionTree.Operand Rewrite(global::ExpressionSemantics.EvalContext unit)
		{
			// Rewrite builds a new instance from the translated operands, so its type fields start
			// over at Unknown and need a fresh inference.
			return new ScalarComparison (left.Translate (unit), opt, right.Translate (unit));
		}
		public override global::ExpressionTree.Operand RewriteLazy(global::ExpressionSemantics.EvalContext unit)
		{
			return new ScalarComparison (left.TranslateDirect (unit), opt, right.TranslateDirect (unit));
		}
		#pragma warning restore 1591
		
		/// <summary>
		/// Starts from Float and unifies in the left shape, then the right shape. If either step
		/// leaves a non-float shape, the comparison has no type. When the unified shape is not
		/// pure, the result is DynamicBoolean; otherwise it is Boolean.
		/// </summary>
		private global::ExpressionSemantics.ActionShape CheckShape(global::ExpressionSemantics.ActionShape leftShape, global::ExpressionSemantics.ActionShape rightShape)
		{
			global::ExpressionSemantics.ActionShape shape = global::ExpressionSemantics.ActionShape.Float;
			shape = shape.Unify(leftShape);
			if (!global::ExpressionSemantics.ActionShape.IsFloat(shape))
			{
				return global::ExpressionTree.ComputationNothing.Instance;
			}
			shape = shape.Unify(rightShape);
			if (!global::ExpressionSemantics.ActionShape.IsFloat(shape))
			{
				return global::ExpressionTree.ComputationNothing.Instance;
			}
			if (!global::ExpressionSemantics.ActionShape.IsPure(shape))
			{
				return global::ExpressionSemantics.ActionShape.DynamicBoolean;
			}
			return global::ExpressionSemantics.ActionShape.Boolean;
		}
		
		/// <summary>
		/// Follows the same steps as CheckShape, but each failure throws a CompilationError against
		/// this comparison naming the side at fault. When both sides are wrong, the left side is
		/// reported.
		/// </summary>
		private global::ExpressionSemantics.ActionShape RequireShape(global::ExpressionSemantics.ActionShape leftShape, global::ExpressionSemantics.ActionShape rightShape)
		{
			global::ExpressionSemantics.ActionShape shape = global::ExpressionSemantics.ActionShape.Float;
			shape = shape.Unify(leftShape);
			if (!global::ExpressionSemantics.ActionShape.IsFloat(shape))
			{
				throw new global::ExpressionCompilation.CompilationError(this, "The left expression must be a scalar");
			}
			shape = shape.Unify(rightShape);
			if (!global::ExpressionSemantics.ActionShape.IsFloat(shape))
			{
				throw new global::ExpressionCompilation.CompilationError(this, "The right expression must be a scalar");
			}
			if (!global::ExpressionSemantics.ActionShape.IsPure(shape))
			{
				return global::ExpressionSemantics.ActionShape.DynamicBoolean;
			}
			return global::ExpressionSemantics.ActionShape.Boolean;
		}
		
		#pragma warning disable 1591
		/// <summary>
		/// Reads the operands' lenient kinds, stores them for code building, and maps their shapes
		/// through CheckShape.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef InferType()
		{
			leftType = left.ResultKind();
			rightType = right.ResultKind();
			return new global::ExpressionSemantics.TypeRef(CheckShape(leftType.Shape(), rightType.Shape()));
		}
		
		/// <summary>
		/// The left type is stored before the right side is queried. If right.RequireKind throws,
		/// leftType is already updated while rightType keeps its previous value.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef InferStrictType()
		{
			leftType = left.RequireKind();
			rightType = right.RequireKind();
			return new global::ExpressionSemantics.TypeRef(RequireShape(leftType.Shape(), rightType.Shape()));
		}
		
		public override string EmitScript(string s)
		{
			// The right Bind is nested inside the left Bind's callback, so the left operand is
			// bound first. Doubled braces are literal braces for string.Format.
			return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})", left.ToScript(s), right.ToScript(s), BindBody());
		}
		#pragma warning restore 1591
		
		/// <summary>
		/// Each operator maps to the TranslationOptionOperators helper of the same name, applied to
		/// a and b. An unlisted option throws InvalidOperationException.
		/// </summary>
		private string BindBody()
		{
			switch (opt)
			{
				case global::a.RelationalOperatorOption.Equal:
				{
					return "simulation.Return(TranslationOptionOperators.Equal(a, b))";
				}
				case global::a.RelationalOperatorOption.NotEqual:
				{
					return "simulation.Return(TranslationOptionOperators.NotEqual(a, b))";
				}
				case global::a.RelationalOperatorOption.Less:
				{
					return "simulation.Return(TranslationOptionOperators.Less(a, b))";
				}
				case global::a.RelationalOperatorOption.LessOrEqual:
				{
					return "simulation.Return(TranslationOptionOperators.LessOrEqual(a, b))";
				}
				case global::a.RelationalOperatorOption.Greater:
				{
					return "simulation.Return(TranslationOptionOperators.Greater(a, b))";
				}
				case global::a.RelationalOperatorOption.GreaterOrEqual:
				{
					return "simulation.Return(TranslationOptionOperators.GreaterOrEqual(a, b))";
				}
				default:
				{
					throw new System.InvalidOperationException();
				}
			}
		}
		
		#pragma warning disable 1591
		public override global::CodeExpressions.ValueExpression CreateCodeBuilder()
		{
			return new ScalarComparison.ScalarComparisonCodeBuilder(this);
		}
		
		public override global::CodeExpressions.ValueExpression CreateCodeBuilder(CodeExpression[] e)
		{
			return new ScalarComparison.ScalarComparisonCodeBuilder(this, e);
		}
		#pragma warning restore 1591
		
		public override string ToString()
		{
			switch (opt)
			{
				case global::a.RelationalOperatorOption.Equal:
				{
					return "(" + left + " == " + right + ")";
				}
				case global::a.RelationalOperatorOption.NotEqual:
				{
					return "(" + left + " != " + right + ")";
				}
				case global::a.RelationalOperatorOption.Less:
				{
					return "(" + left + " < " + right + ")";
				}
				case global::a.RelationalOperatorOption.LessOrEqual:
				{
					return "(" + left + " <= " + right + ")";
				}
				case global::a.RelationalOperatorOption.Greater:
				{
					return "(" + left + " > " + right + ")";
				}
				case global::a.RelationalOperatorOption.GreaterOrEqual:
				{
					return "(" + left + " >= " + right + ")";
				}
				default:
				{
					throw new System.InvalidOperationException();
				}
			}
		}
		
		/// <summary>
		/// Builds the code of the comparison.
		/// </summary>
		protected class ScalarComparisonCodeBuilder : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression
		{
			private ScalarComparison owner;
			/// <summary>
			/// Arguments for the operands' builders. A null value selects the parameterless
			/// CreateCodeExpression in LeftBuilder and RightBuilder.
			/// </summary>
			private CodeExpression[] arguments;

			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public ScalarComparisonCodeBuilder(ScalarComparison owner) : this(owner, null)
			{
			}

			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public ScalarComparisonCodeBuilder(ScalarComparison owner, CodeExpression[] arguments)
			{
				this.owner = owner;
				this.arguments = arguments;
			}

			/// <summary>
			/// Both helpers create a new operand builder on every call.
			/// </summary>
			private global::CodeExpressions.ValueExpression LeftBuilder()
			{
				if (arguments == null)
				{
					return owner.left.CreateCodeExpression();
				}
				return owner.left.CreateCodeExpression(arguments);
			}

			private global::CodeExpressions.ValueExpression RightBuilder()
			{
				if (arguments == null)
				{
					return owner.right.CreateCodeExpression();
				}
				return owner.right.CreateCodeExpression(arguments);
			}

			#pragma warning disable 1591
			/// <summary>
			/// Left and Value wrap the comparison from BuildRight with the matching B.Moments call,
			/// rather than comparing other forms of the operands.
			/// </summary>
			public virtual CodeExpression BuildLeft()
			{
				return global::B.Moments.Left(BuildRight());
			}

			public virtual CodeExpression BuildValue()
			{
				return global::B.Moments.Value(BuildRight());
			}

			/// <summary>
			/// Chooses the operand form from the stored types, and the first matching pair wins.
			/// Two integers compare their BuildRight forms, two floats their BuildValue forms, and
			/// any other pair of numbers their BuildLeft forms. Both builders must be
			/// ExpressionCompilation.ArgumentExpression or the casts throw, and non-number types
			/// throw InvalidOperationException.
			/// </summary>
			public virtual CodeExpression BuildRight()
			{
				global::ExpressionCompilation.ArgumentExpression x = (global::ExpressionCompilation.ArgumentExpression)LeftBuilder();
				global::ExpressionCompilation.ArgumentExpression y = (global::ExpressionCompilation.ArgumentExpression)RightBuilder();
				if (owner.leftType.IsInteger() && owner.rightType.IsInteger())
				{
					return Compare(x.BuildRight(), y.BuildRight());
				}
				if (owner.leftType.IsFloat() && owner.rightType.IsFloat())
				{
					return Compare(x.BuildValue(), y.BuildValue());
				}
				if (owner.leftType.IsNumber() && owner.rightType.IsNumber())
				{
					return Compare(x.BuildLeft(), y.BuildLeft());
				}
				throw new System.InvalidOperationException();
			}
			#pragma warning restore 1591

			/// <summary>
			/// Maps the option to a CodeDom binary operator. Equal and NotEqual use the identity
			/// operators, which the C# code generator emits as == and !=.
			/// </summary>
			private CodeExpression Compare(CodeExpression x, CodeExpression y)
			{
				switch (owner.opt)
				{
					case global::a.RelationalOperatorOption.Equal:
						return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.IdentityEquality, y);
					case global::a.RelationalOperatorOption.NotEqual:
						return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.IdentityInequality, y);
					case global::a.RelationalOperatorOption.Less:
						return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.LessThan, y);
					case global::a.RelationalOperatorOption.LessOrEqual:
						return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.LessThanOrEqual, y);
					case global::a.RelationalOperatorOption.Greater:
						return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.GreaterThan, y);
					case global::a.RelationalOperatorOption.GreaterOrEqual:
						return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.GreaterThanOrEqual, y);
					default:
						throw new System.InvalidOperationException();
				}
			}
		}
	}
}
