using System;
using System.CodeDom;
using System.Globalization;
using App.Streams;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using Core2;
using Model;

namespace App.Functions2;

/// <summary>
/// Integer literal node. It is its own result when evaluated or probed, and its type is always
/// SizedNested.
/// </summary>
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

	/// <summary>
	/// The int is widened to double before comparing, so 3 matches 3.0 but not 3.5.
	/// </summary>
	public override bool Matches(double arg)
	{
		return Value == arg;
	}

	public override bool Matches(int arg)
	{
		return Value == arg;
	}

	public override Expression Evaluate(DataUnit context)
	{
		return this;
	}

	public override Expression Probe(DataUnit context)
	{
		return this;
	}	

	public override DynamicValue ToRational()
	{
		return DynamicValue.FromInt(Value);
	}

	public override Marker AnalyzeType() {
		return new Marker(TypeMask.SizedNested);
	}

	public override Marker AnalyzeTypeStrict() {
		return new Marker(TypeMask.SizedNested);
	}

	public override string ToScript(string identation)
	{
		// Invariant formatting keeps the script identical across cultures, for example -5 becomes
		// "-5" regardless of locale.
		return $"simulation.Return(TranslationOptionModule.FromInt({Convert.ToString(Value, NumberFormatInfo.InvariantInfo)}))";
	}

	public override double? AsDouble()
	{
		return Value;
	}

	public override int? AsInt()
	{
		return Value;
	}

	public override ICodeGenerator Emit(SimulationCodeTypes context)
	{
		return new ConstantEmitter(this);
	}

	public override ICodeGenerator EmitWithArgs(SimulationCodeTypes context, CodeExpression[] arguments) {
		return new ConstantEmitter(this);
	}

	public override string ToString()
	{
		// Negative values are parenthesised, so -2 prints as "(-2)" and cannot merge with a
		// preceding operator.
		if(Value < 0)
		{
			return $"({Convert.ToString(Value, NumberFormatInfo.InvariantInfo)})";
		}
		else
		{
			return $"{Convert.ToString(Value, NumberFormatInfo.InvariantInfo)}";
		}
	}

	/// <summary>
	/// Two constants are equal when their values are equal; any other object falls back to the base
	/// equality.
	/// </summary>
	public override bool Equals(object expr)
	{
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
		// Consistent with Equals because both depend only on Value.
		return Value.GetHashCode();
	}

	/// <summary>
	/// Captures only the integer, which is why the context and the arguments are ignored.
	/// </summary>
	private class ConstantEmitter : IRoundOperator, ICodeGenerator
	{
		private readonly int Value;

		public ConstantEmitter(ConstantReturn function)
		{
			this.Value = function.Value;
		}

		public virtual CodeExpression Render5(SimulationCodeTypes context)
		{
			// Both Render5 and RenderAlt wrap the plain int primitive, converting it to double and
			// to bool respectively.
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
