/*
 * A conditional term that holds a predicate and two branch expressions. Derivative and Gradient
 * rebuild it from the matching transform of all three parts. Simplify and Normalize check the
 * three parts' type masks the same way. On a mismatch, Simplify yields CounterDefaults.Invalid,
 * while Normalize throws an InvalidTermException naming the part that failed. Code generation goes
 * through IfThenElseEmitter, which asks each part for its own generator, plain or indexed, and
 * joins the rendered pieces into a C# conditional-expression snippet.
 */
using System;
using System.CodeDom;
using App.Streams;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;

namespace App.FunctionTerms;

public class IfThenElse : ActionBase
{
	private readonly Expression Predicate;
	private readonly Expression TrueFunction;
	private readonly Expression FalseFunction;

	public IfThenElse(Expression predicate, Expression trueFunction, Expression falseFunction)
	{
		this.Predicate = predicate;
		this.TrueFunction = trueFunction;
		this.FalseFunction = falseFunction;
	}
	
	public override Expression Derivative(DataUnit context)
	{
		return new IfThenElse(Predicate.Derivative(context), TrueFunction.Derivative(context), FalseFunction.Derivative(context));
	}

	public override Expression Gradient(DataUnit context)
	{
		return new IfThenElse(Predicate.Gradient(context), TrueFunction.Gradient(context), FalseFunction.Gradient(context));
	}

	/// <summary>
	/// Narrows the result type step by step. The predicate mask must be optional, and it picks the
	/// starting mask: PinnedNested when the predicate is nested, Pinned otherwise. That start is
	/// intersected with the true-branch mask and then the false-branch mask, and each intersection
	/// must stay optional. The first check that fails returns CounterDefaults.Invalid.
	/// </summary>
	private TypeMask StaticReturnSignature(TypeMask predicate, TypeMask t, TypeMask f)
	{
		if (!TypeMask.IsOptional(predicate))
		{
			return CounterDefaults.Invalid;
		}

		var returnValueType = TypeMask.IsNested(predicate) ? TypeMask.PinnedNested : TypeMask.Pinned;

		if (!TypeMask.IsOptional(returnValueType = returnValueType.Intersect(t)))
		{
			return CounterDefaults.Invalid;
		}

		if (!TypeMask.IsOptional(returnValueType = returnValueType.Intersect(f)))
		{
			return CounterDefaults.Invalid;
		}

		return returnValueType;
	}

	/// <summary>
	/// Same checks in the same order as StaticReturnSignature, but each failure throws an
	/// InvalidTermException attached to the failing part: the predicate, then the true branch, then
	/// the false branch.
	/// </summary>
	private TypeMask ReturnSignature(TypeMask predicate, TypeMask t, TypeMask f)
	{
		if (!TypeMask.IsOptional(predicate))
		{
			throw new InvalidTermException(Predicate, "Expected a scalar expression");
		}

		var returnValueType = TypeMask.IsNested(predicate) ? TypeMask.PinnedNested : TypeMask.Pinned;

		if (!TypeMask.IsOptional(returnValueType = returnValueType.Intersect(t)))
		{
			throw new InvalidTermException(TrueFunction, "Expected a scalar expression");
		}

		if (!TypeMask.IsOptional(returnValueType = returnValueType.Intersect(f)))
		{
			throw new InvalidTermException(FalseFunction, "Expected a scalar expression");
		}

		return returnValueType;
	}

	public override Marker Simplify()
	{
		return new Marker(StaticReturnSignature(Predicate.Simplify().Options(), TrueFunction.Simplify().Options(), FalseFunction.Simplify().Options()));
	}

	public override Marker Normalize()
	{
		return new Marker(ReturnSignature(Predicate.Normalize().Options(), TrueFunction.Normalize().Options(), FalseFunction.Normalize().Options()));
	}

	public override string Describe(string identation)
	{
		// The verbatim interpolated string doubles its braces so the emitted function body keeps
		// literal { and }; the predicate is bound first and both branches are evaluated inside its
		// callback.
		return $@"simulation.Bind({Predicate.Describe(identation)}, function(c) {{
  var t = {TrueFunction.Describe(identation)};
  var f = {FalseFunction.Describe(identation)};
  return TranslationOptionModule.IfThenElse(c, t, f);
}})";
	}

	public override ICodeGenerator CreateExpression(SimulationCodeTypes context)
	{
		return new IfThenElseEmitter(this, context);
	}

	public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes context, CodeExpression[] arguments)
	{
		return new IfThenElseEmitter(this, context, arguments);
	}

	public override string ToString()
	{
		return $"inline if {Predicate} then {TrueFunction} else {FalseFunction}";
	}

	protected class IfThenElseEmitter : IRoundOperator, ICodeGenerator
	{
		private readonly IfThenElse Owner;
		/// <summary>
		/// Null for the plain form; when set, every part is emitted through CreateIndexedExpression
		/// with these same arguments.
		/// </summary>
		private readonly CodeExpression[] Arguments;

		public IfThenElseEmitter(IfThenElse owner, SimulationCodeTypes context) : this(owner, context, null)
		{
		}

		public IfThenElseEmitter(IfThenElse owner, SimulationCodeTypes context, CodeExpression[] arguments)
		{
			this.Owner = owner;
			this.Arguments = arguments;
		}

		private ICodeGenerator Predicate(SimulationCodeTypes context)
		{
			if(Arguments == null)
			{
				return Owner.Predicate.CreateExpression(context);
			}
			else
			{
				return Owner.Predicate.CreateIndexedExpression(context, Arguments);
			}
		}

		private ICodeGenerator TrueFunction(SimulationCodeTypes context)
		{
			if (Arguments == null)
			{
				return Owner.TrueFunction.CreateExpression(context);
			}
			else
			{
				return Owner.TrueFunction.CreateIndexedExpression(context, Arguments);
			}
		}

		private ICodeGenerator FalseFunction(SimulationCodeTypes context)
		{
			if (Arguments == null)
			{
				return Owner.FalseFunction.CreateExpression(context);
			}
			else
			{
				return Owner.FalseFunction.CreateIndexedExpression(context, Arguments);
			}
		}

		/// <summary>
		/// Renders the predicate with RenderAlt and both branches with Render5, turns each
		/// CodeExpression into source text, and splices the texts into "((p) ? (t) : (f))". Each
		/// piece is parenthesized, so operators inside a part cannot regroup the conditional.
		/// </summary>
		public virtual CodeExpression Render5(SimulationCodeTypes context)
		{
			// The casts require each part's generator to also implement IRoundOperator; a
			// generator that does not would throw InvalidCastException here.
			var predicateExpr1 = ((IRoundOperator)Predicate(context));
			var predicateCode = predicateExpr1.RenderAlt(context);
			var expr1 = ((IRoundOperator)TrueFunction(context));
			var expr1Code = expr1.Render5(context);
			var expr2 = ((IRoundOperator)FalseFunction(context));
			var expr2Code = expr2.Render5(context);
			var predicateValueCode = global::Core.CodeGenerator.GenerateExpression(predicateCode);
			var expr1ValueCode = global::Core.CodeGenerator.GenerateExpression(expr1Code);
			var expr2ValueCode = global::Core.CodeGenerator.GenerateExpression(expr2Code);
			return new CodeSnippetExpression($"(({predicateValueCode}) ? ({expr1ValueCode}) : ({expr2ValueCode}))");
		}

		public virtual CodeExpression RenderNegated(SimulationCodeTypes context)
		{
			var predicateExpr1 = ((IRoundOperator)Predicate(context));
			// The predicate is still rendered through RenderAlt here; only the branches use
			// RenderNegated.
			var predicateCode = predicateExpr1.RenderAlt(context);
			var expr1 = ((IRoundOperator)TrueFunction(context));
			var expr1Code = expr1.RenderNegated(context);
			var expr2 = ((IRoundOperator)FalseFunction(context));
			var expr2Code = expr2.RenderNegated(context);
			var predicateValueCode = global::Core.CodeGenerator.GenerateExpression(predicateCode);
			var expr1ValueCode = global::Core.CodeGenerator.GenerateExpression(expr1Code);
			var expr2ValueCode = global::Core.CodeGenerator.GenerateExpression(expr2Code);
			return new CodeSnippetExpression($"(({predicateValueCode}) ? ({expr1ValueCode}) : ({expr2ValueCode}))");
		}

		public virtual CodeExpression RenderAlt(SimulationCodeTypes context)
		{
			var predicateExpr1 = ((IRoundOperator)Predicate(context));
			// Here all three parts use RenderAlt, so the branches render through the same path as
			// the condition.
			var predicateCode = predicateExpr1.RenderAlt(context);
			var expr1 = ((IRoundOperator)TrueFunction(context));
			var expr1Code = expr1.RenderAlt(context);
			var expr2 = ((IRoundOperator)FalseFunction(context));
			var expr2Code = expr2.RenderAlt(context);
			var predicateValueCode = global::Core.CodeGenerator.GenerateExpression(predicateCode);
			var expr1ValueCode = global::Core.CodeGenerator.GenerateExpression(expr1Code);
			var expr2ValueCode = global::Core.CodeGenerator.GenerateExpression(expr2Code);
			return new CodeSnippetExpression($"(({predicateValueCode}) ? ({expr1ValueCode}) : ({expr2ValueCode}))");
		}
	}
}
