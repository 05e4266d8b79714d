/*
 * Wraps a three-argument expression function together with its three operands. Derivative and
 * Gradient both go through Build, which creates a uniquely named TimerNode and stores the operands
 * in its "(arg1)" to "(arg3)" entries. Build then binds "(result)" to the function applied to
 * references to those entries and registers a "(proxy)" entry as an input of the context. Copy,
 * Identity and the Transform methods build no node; they apply the function through
 * First.ApplyTernary and forward the operation to its output.
 */
using System;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Invocations;
using Models;

namespace App.Facility;

public class Invoke3Node : ComputationFunction
{
	/// <summary>
	/// Static counter for the "(invoke3-N)" context names; each Build call takes the current value
	/// and increments it, so two calls give "(invoke3-1)" and then "(invoke3-2)".
	/// </summary>
	private static long nameId = 1L;

	private readonly Func<Expression, Expression, Expression, Expression> Function;
	private readonly Expression First;
	private readonly Expression Second;
	private readonly Expression Third;

	public Invoke3Node(Func<Expression, Expression, Expression, Expression> function, Expression first, Expression second, Expression third)
	{
		this.Function = function;
		this.First = first;
		this.Second = second;
		this.Third = third;
	}

	public override Expression Derivative(DataUnit context)
	{
		return Build(context, true);
	}

	public override Expression Gradient(DataUnit context)
	{
		return Build(context, false);
	}

	/// <summary>
	/// useInit is true for Derivative, which registers and returns the proxy's init unit instead of
	/// the proxy entry itself.
	/// </summary>
	private Expression Build(DataUnit context, bool useInit)
	{
		var parentContext = context.GetContext();
		var contextName = "(invoke3-" + nameId + ")";
		nameId += 1;
		var node = new TimerNode(parentContext, contextName);
		var arg1 = node.Value().Lookup("(arg1)");
		var arg2 = node.Value().Lookup("(arg2)");
		var arg3 = node.Value().Lookup("(arg3)");
		var result = node.Value().Lookup("(result)");
		var proxy = node.Value().Lookup("(proxy)");
		arg1.SetValue(First);
		arg2.SetValue(Second);
		arg3.SetValue(Third);
		// The function receives MapReferences to the argument entries, not First, Second and Third
		// directly; the proxy's InvokeThreeBinding gets the raw operands alongside the result
		// entry.
		result.SetValue(Function(new MapReference(arg1), new MapReference(arg2), new MapReference(arg3)));
		proxy.SetValue(new InvokeThreeBinding(result, Function, First, Second, Third));
		var target = useInit ? proxy.GetInitUnit() : proxy;
		context.GetInputs().Add(target);
		// Each argument is bumped only after all entries are bound and the target is registered.
		arg1.Bump();
		arg2.Bump();
		arg3.Bump();
		return new MapReference(target);
	}

	public override Expression Copy()
	{
		// LiftResult copies the function's output for each triple that ApplyTernary supplies.
		return First.ApplyTernary(LiftResult, Second, Third);
	}

	public override Expression Identity(Expression other)
	{
		return First.ApplyTernary((x, y, z) => Function(x, y, z).Identity(other), Second, Third);
	}

	public override Expression Transform(Func<Expression, Expression> mapper)
	{
		return First.ApplyTernary((x, y, z) => Function(x, y, z).Transform(mapper), Second, Third);
	}

	public override Expression Transform2(Func<Expression, Expression, Expression> zipper, Expression other)
	{
		return First.ApplyTernary((x, y, z) => Function(x, y, z).Transform2(zipper, other), Second, Third);
	}

	public override Expression Transform3(Func<Expression, Expression, Expression, Expression> combiner, Expression other1, Expression other2)
	{
		return First.ApplyTernary((x, y, z) => Function(x, y, z).Transform3(combiner, other1, other2), Second, Third);
	}

	public override Expression Transform4(Func<Expression, Expression, Expression, Expression, Expression> combiner, Expression other1, Expression other2, Expression other3)
	{
		return First.ApplyTernary((x, y, z) => Function(x, y, z).Transform4(combiner, other1, other2, other3), Second, Third);
	}

	public override Expression Transform5(Func<Expression, Expression, Expression, Expression, Expression, Expression> combiner, Expression other1, Expression other2, Expression other3, Expression other4)
	{
		return First.ApplyTernary((x, y, z) => Function(x, y, z).Transform5(combiner, other1, other2, other3, other4), Second, Third);
	}

	public override string ToString()
	{
		return "invoke3..";
	}

	private Expression LiftResult(Expression x, Expression y, Expression z)
	{
		return Function(x, y, z).Copy();
	}
}
