/*
 * Two ComputationFunction types. On each Derivative or Gradient call, IdentityBlock creates a
 * uniquely named TimerNode under the context's parent and registers that node's "(value)" entry as
 * an input of the context. It then returns a MapReference to that entry. Derivative binds the
 * entry to a ReferenceComputation over its init unit, while Gradient sets category Value4 and
 * binds a fresh ExpressionBuilder. InitWrapper hands the context on to the expression it wraps.
 */
using App.Blocks;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Models;
using CacheHoldingMetrics;

namespace App.Facility;

public class IdentityBlock : ComputationFunction
{
	/// <summary>
	/// Static counter shared by every IdentityBlock and bumped on each call, so successive calls
	/// name their nodes "(identity-block-1)", "(identity-block-2)" and so on.
	/// </summary>
	private static long nameId = 1L;

	public IdentityBlock() : base()
	{
	}

	public override Expression Derivative(DataUnit context)
	{
		var parentContext = context.GetContext();
		var contextName = "(identity-block-" + nameId + ")";
		nameId += 1;
		var c0 = new TimerNode(parentContext, contextName).Value().Lookup("(value)");
		context.GetInputs().Add(c0);
		c0.SetValue(new ReferenceComputation(c0.GetInitUnit(), new App.Blocks.ExpressionBuilder()));
		return new MapReference(c0);
	}

	public override Expression Gradient(DataUnit context)
	{
		var parentContext = context.GetContext();
		var contextName = "(identity-block-" + nameId + ")";
		nameId += 1;
		var c0 = new TimerNode(parentContext, contextName).Value().Lookup("(value)");
		context.GetInputs().Add(c0);
		c0.SetCategory(Status.Value4);
		c0.SetValue(new App.Blocks.ExpressionBuilder());
		return new MapReference(c0);
	}

	public override string ToString()
	{
		return "Block.identity";
	}

}

public class InitWrapper : ComputationFunction
{
	private readonly Expression Item;

	public InitWrapper(Expression item)
	{
		this.Item = item;
	}

	public override Expression Derivative(DataUnit context)
	{
		return Item.Derivative(context);
	}

	public override Expression Gradient(DataUnit context)
	{
		return Item.Derivative(context);
	}

	public override string ToString()
	{
		return $"init ({Item})";
	}
}
