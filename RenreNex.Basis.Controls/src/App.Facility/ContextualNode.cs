/*
 * Abstract base for a computation function whose Derivative and Gradient both build a FiniteBlock
 * for the given context around a generator that a subclass supplies through
 * CreateOptionalInstance. Derivative also wraps that generator in a ConstraintGenerator and
 * creates the block as nested.
 */
using App.Blocks;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;

namespace App.Facility;

public abstract class ContextualNode : ComputationFunction
{
	protected Expression Argument;

	protected ContextualNode()
	{
		Argument = null;
	}

	protected ContextualNode(Expression argument)
	{
		Argument = argument;
	}

	/// <summary>
	/// The generator that the node stands for where it is applied.
	/// </summary>
	protected abstract CodeGenerator CreateOptionalInstance();

	public override Expression Derivative(DataUnit context)
	{
		return FiniteBlock.CreateNested(context, new ConstraintGenerator(CreateOptionalInstance()));
	}

	public override Expression Gradient(DataUnit context)
	{
		return FiniteBlock.Create(context, CreateOptionalInstance());
	}
}
