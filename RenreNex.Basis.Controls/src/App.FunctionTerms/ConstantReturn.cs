/*
 * A constant integer term. It reports itself as constant, returns itself unchanged from Derivative
 * and Gradient, compares its value against double or int probes, and gives a fixed SizedNested
 * marker from both Simplify and Normalize. Code generation goes through the nested
 * ConstantEmitter, which copies the integer and renders it as a CodeDOM primitive. ConvertHelper
 * converts that primitive to double or boolean when the render path asks for it.
 */
using System;
using System.CodeDom;
using System.Globalization;
using App.Streams;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;

namespace App.FunctionTerms;

public class ConstantReturn : ActionBase
{
	public ConstantReturn(int value)
	{
		Value = value;
	}

	public int Value { get; }

	public override bool IsConstant()
	{
		return true;
	}

	public override bool HasValueAt(double arg)
	{
		// The int is widened to double for the comparison, so a value of 3 matches 3.0 but not
		// 3.5.
		return Value == arg;
	}

	public override bool HasIndexAt(int arg)
	{
		return Value == arg;
	}

	public override Expression Derivative(DataUnit context)
	{
		return this;
	}

	public override Expression Gradient(DataUnit context)
	{
		return this;
	}	

	public override DynamicValue ResultType()
	{
		return DynamicValue.FromInt(Value);
	}

	public override Marker Simplify() {
		return new Marker(TypeMask.SizedNested);
	}

	public override Marker Normalize() {
		return new Marker(TypeMask.SizedNested);
	}

	public override string Describe(string identation)
	{
		// Formats with the invariant culture so the description text uses the same digits and
		// minus sign whatever the current locale.
		return $"simulation.Return(TranslationOptionModule.FromInt({Convert.ToString(Value, NumberFormatInfo.InvariantInfo)}))";
	}

	public override double? AsNullableDouble()
	{
		return Value;
	}

	public override int? AsNullableInt32()
	{
		return Value;
	}

	public override ICodeGenerator CreateExpression(SimulationCodeTypes context)
	{
		return new ConstantEmitter(this);
	}

	public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes context, CodeExpression[] arguments) {
		return new ConstantEmitter(this);
	}

	public override string ToString()
	{
		// Negative values get parentheses, so -5 prints as "(-5)" while 5 prints as "5".
		if(Value < 0)
		{
			return $"({Convert.ToString(Value, NumberFormatInfo.InvariantInfo)})";
		}
		else
		{
			return $"{Convert.ToString(Value, NumberFormatInfo.InvariantInfo)}";
		}
	}

	public override bool Equals(object expr)
	{
		// Only another ConstantReturn compares by value; anything else falls back to base
		// equality, and GetHashCode hashes the same int so equal constants share a hash.
		var x = expr as ConstantReturn;
		if (x != null)
		{
			return (Value == x.Value);
		}
		else
		{
			return base.Equals(expr);
		}
	}

	public override int GetHashCode()
	{
		return Value.GetHashCode();
	}

	private class ConstantEmitter : IRoundOperator, ICodeGenerator
	{
		private readonly int Value;

		public ConstantEmitter(ConstantReturn function)
		{
			this.Value = function.Value;
		}

		public virtual CodeExpression Render5(SimulationCodeTypes context)
		{
			return ConvertHelper.ToDouble(RenderNegated(context));
		}

		public virtual CodeExpression RenderNegated(SimulationCodeTypes context)
		{
			return new CodePrimitiveExpression(Value);
		}

		public virtual CodeExpression RenderAlt(SimulationCodeTypes context)
		{
			return ConvertHelper.ToBoolean(RenderNegated(context));
		}
	}
}
