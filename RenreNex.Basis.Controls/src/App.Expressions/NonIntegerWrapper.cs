using System;
using System.CodeDom;
using Core;
using CodeDomAdapters;
using ModelGraph;
namespace App.Expressions
{
	/// <summary>Represents the non-integer numbers.</summary>
	public class NonIntegerWrapper : Expression
	{
		private global::CodeDomAdapters.Expression bgc;
		/// <summary>Represents the non-integer numbers.</summary>
		public NonIntegerWrapper(Expression inner)
		{
			bgc = inner;
		}

		/// <summary>Simplifies the term.</summary>
		public override Expression Derivative(DataUnit unit)
		{
			// The derivative stays wrapped, so it keeps the non-integer widening of the original
			// term.
			return new NonIntegerWrapper(bgc.Derivative(unit));
		}

		/// <summary>Simplifies the term.</summary>
		public override Expression Gradient(DataUnit unit)
		{
			return new NonIntegerWrapper(bgc.Gradient(unit));
		}

		/// <summary>Computes the term.</summary>
		public override DynamicValue ResultType()
		{
			DynamicValue val = bgc.ResultType();
			if (val != null)
			{
				// Only integer results are converted, so applying the wrapper to a non-integer
				// result changes nothing.
				if (!val.HasInt())
				{
					return val;
				}
				// An integer result type is widened to a double carrying the same value; any other
				// result type, and null, passes through unchanged.
				return DynamicValue.FromDouble(val.AsInt());
			}
			return val;
		}

		private TypeMask WidenMask(TypeMask mask)
		{
			if (TypeMask.IsPinned(mask))
			{
				return mask;
			}
			if (TypeMask.IsSized(mask))
			{
				// A sized mask is narrowed to the nested optional options; pinned masks are
				// checked first and keep their options even if also sized.
				return mask.Intersect(TypeMask.OptionalNested);
			}
			return mask;
		}

		/// <summary>
		/// Kept separate from WidenMask so the normalize path can diverge; both currently apply the
		/// same pinned-then-sized rule.
		/// </summary>
		private TypeMask WidenNormalizedMask(TypeMask mask)
		{
			if (TypeMask.IsPinned(mask))
			{
				return mask;
			}
			if (TypeMask.IsSized(mask))
			{
				return mask.Intersect(TypeMask.OptionalNested);
			}
			return mask;
		}

		public override Marker Simplify()
		{
			return new Marker(WidenMask(bgc.Simplify().Options()));
		}

		public override Marker Normalize()
		{
			return new Marker(WidenNormalizedMask(bgc.Normalize().Options()));
		}

		/// <summary>Represents the term in F#.</summary>
		public override string Describe(string indent)
		{
			// The wrapper adds no text or code of its own, so describing and generating code defer
			// entirely to the wrapped term.
			return bgc.Describe(indent);
		}

		/// <summary>Generates the .NET code.</summary>
		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			return bgc.CreateExpression(types);
		}

		/// <summary>Generates the .NET code for this term treated as a base in some type function with the specified arguments.</summary>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] arguments)
		{
			return bgc.CreateIndexedExpression(types, arguments);
		}

		/// <summary>Return a text representation of this object.</summary>
		public override string ToString()
		{
			return "non-integer (" + bgc + ")";
		}

		/// <summary>Gets an expression with replaced child transform.</summary>
		public override Expression Identity(Expression child)
		{
			// Replacing children returns the inner term's result, so the wrapper is not kept
			// around the rebuilt expression.
			return bgc.Identity(child);
		}

		/// <summary>Gets an expression with replaced child transform.</summary>
		public override Expression Transform(Func<Expression, Expression> transform)
		{
			return bgc.Transform(transform);
		}

		/// <summary>Gets an expression with replaced child transform.</summary>
		public override Expression Transform2(Func<Expression, Expression, Expression> transform, Expression first)
		{
			return bgc.Transform2(transform, first);
		}

		/// <summary>Gets an expression with replaced child transform.</summary>
		public override Expression Transform3(Func<Expression, Expression, Expression, Expression> transform, Expression first, Expression second)
		{
			return bgc.Transform3(transform, first, second);
		}

		/// <summary>Gets an expression with replaced child transform.</summary>
		public override Expression Transform4(Func<Expression, Expression, Expression, Expression, Expression> transform, Expression first, Expression second, Expression third)
		{
			return bgc.Transform4(transform, first, second, third);
		}

		/// <summary>Gets an expression with replaced child transform.</summary>
		public override Expression Transform5(Func<Expression, Expression, Expression, Expression, Expression, Expression> transform, Expression first, Expression second, Expression third, Expression fourth)
		{
			return bgc.Transform5(transform, first, second, third, fourth);
		}
	}
}
