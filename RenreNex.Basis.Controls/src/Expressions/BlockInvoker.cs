/*
 * Wraps a target expression as a call to requireBlockChain and passes most work through to the
 * target. Derivative and Gradient rebuild the wrapper around the target's result, so the wrapper
 * carries through those rewrites. Simplify and Normalize both test the target's Options mask with
 * TypeMask.IsAligned: Simplify turns a failing mask into an error value, while Normalize throws.
 * Code generation hands off to the target's own generator through the nested RequiredCall.
 */
namespace Expressions;

using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using CodeDomAdapters;
using Core;
using App.Blocks;
using App.Expressions;

/// <summary>
/// Represents a call of the "requireBlockChain" function.
/// </summary>
public partial class BlockInvoker : SamplingTermBase
{
    /// <summary>
    /// The wrapped argument; each override here forwards to it.
    /// </summary>
    private global::CodeDomAdapters.Expression target;
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="target">the target</param>
    public BlockInvoker(Expression target) => this.target = target;

    public override Expression Derivative(DataUnit level)
    {
        return new BlockInvoker(target.Derivative(level));
    }

    public override Expression Gradient(DataUnit level)
    {
        return new BlockInvoker(target.Gradient(level));
    }

    /// <summary>
    /// Lenient check for Simplify: a mask that is not aligned becomes CounterDefaults.Error rather
    /// than stopping evaluation.
    /// </summary>
    private TypeMask reduceBlock(TypeMask value)
    {
        if (!TypeMask.IsAligned(value))
        {
            return CounterDefaults.Error;
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Strict check for Normalize: a mask that is not aligned raises InvalidTermException citing
    /// the target.
    /// </summary>
    private TypeMask validateBlock(TypeMask value)
    {
        if (!TypeMask.IsAligned(value))
        {
            throw new InvalidTermException(
                this.target, "The argument must be a block chain expression");
        }
        else
        {
            return value;
        }
    }

    public override Marker Simplify()
    {
        return new Marker(this.reduceBlock((target.Simplify()).Options()));
    }

    public override Marker Normalize()
    {
        return new Marker(this.validateBlock((target.Normalize()).Options()));
    }

    /// <summary>
    /// Describe forwards unchanged, so the wrapper adds nothing to the description, unlike
    /// ToString.
    /// </summary>
    public override string Describe(string code)
    {
        return target.Describe(code);
    }

    public override ICodeGenerator CreateExpression(SimulationCodeTypes codeTypes)
    {
        return new RequiredCall(this, codeTypes);
    }

    public override ICodeGenerator CreateIndexedExpression(
        SimulationCodeTypes codeTypes, CodeExpression[] code)
    {
        return new RequiredCall(this, codeTypes, code);
    }

    public override string ToString()
    {
        return "requireBlockChain(" + target + ")";
    }

    protected partial class RequiredCall : ISubtractOperator, ICodeGenerator
    {
        private global::CacheMetricExpressions.ISubtractOperator inner;
        public RequiredCall(BlockInvoker outer, SimulationCodeTypes codeTypes)
        {
            // The target's generator must implement ISubtractOperator, otherwise this cast throws.
            this.inner = (ISubtractOperator)outer.target.CreateExpression(codeTypes);
        }

        public RequiredCall(BlockInvoker outer, SimulationCodeTypes codeTypes, CodeExpression[] code)
        {
            this.inner = (ISubtractOperator)outer.target.CreateIndexedExpression(codeTypes, code);
        }

        public virtual CodeExpression Render(SimulationCodeTypes codeTypes)
        {
            return inner.Render(codeTypes);
        }
    }
}
