/*
 * Translates block operations for leaving a block, linking it and linking it by priority, plus a
 * computed average residence time for a link chain. For the block operations, Translate returns a
 * fixed empty or identity block result. TranslateDirect instead creates a variable in a newly
 * named space, adds it to the caller's scope and gives it a node that carries the operands. The
 * residence-time expression asserts that evaluation happens in a transact space. It also checks
 * that the operand is a link chain, emits simulation script text and builds a CodeDom expression
 * by wrapping the chain's own code expression. Defining TRACE keeps the Trace.Assert calls
 * compiled in this file.
 */
#define TRACE

using System.CodeDom;
using System.Diagnostics;
using A;
using CodeExpressions;
using App.Expressions;
using B;
using BlockExpressions;
using BlockComputations;
using C;
using ExpressionTree;
using D;
using Expressions;
using StreamAndUnlinkExpressions;
using a;
using ExpressionSemantics;
using d;
using ExpressionCompilation;

namespace Blocks;

/// <summary>
/// Represents leaving a block.
/// </summary>
public class LeaveBlock : ExpressionTranslator
{
    /// <summary>
    /// Static counter shared by all LeaveBlock instances, giving names "(leave-block-1)",
    /// "(leave-block-2)" and so on.
    /// </summary>
    private static long leaveCounter = 1L;

    private readonly Operand block;

    private readonly Operand argument;

    /// <summary>
    /// Initializes a new instance of the LeaveBlock class.
    /// </summary>
    /// <param name="block">The first operand.</param>
    /// <param name="argument">The second operand.</param>
    public LeaveBlock(Operand block, Operand argument)
    {
        this.block = block;
        this.argument = argument;
    }

    public override Operand Translate(EvalContext context)
    {
        // The eager form ignores both the block and the argument and returns whatever an identity
        // block translates to.
        return new IdentityBlock().Translate(context);
    }

    public override Operand TranslateDirect(EvalContext context)
    {
        Space space = context.GetSpace();
        long id = leaveCounter++;
        // A fresh LeaveBlockSpace is created per call on the caller's space, and its single
        // "(value)" variable is what gets scoped and returned.
        EvalContext value = new LeaveBlockSpace(space, "(leave-block-" + id.ToString() + ")").GetUnit().NewVariable("(value)");
        context.GetScope().Add(value);
        // The expression is set after the variable is already in the scope. The node receives the
        // untranslated block and argument operands.
        value.SetExpression(new LeaveNode(block, argument));
        return new ExpressionWrapper(value);
    }

    public override string ToString()
    {
        return "Block.leave(" + block?.ToString() + ", " + argument?.ToString() + ")";
    }
}

/// <summary>
/// Represents linking a block.
/// </summary>
public class LinkBlock : ExpressionTranslator
{
    private static long linkCounter = 1L;

    private readonly Operand target;

    /// <summary>
    /// Initializes a new instance of the LinkBlock class.
    /// </summary>
    /// <param name="target">The linked operand.</param>
    public LinkBlock(Operand target)
    {
        this.target = target;
    }

    public override Operand Translate(EvalContext context)
    {
        // The eager form ignores the target and returns an eagerly evaluated empty block.
        return new EmptyBlock().EvaluateEager(context);
    }

    public override Operand TranslateDirect(EvalContext context)
    {
        Space space = context.GetSpace();
        long id = linkCounter++;
        // A new LinkBlockSpace per call, named from this class's own counter.
        EvalContext value = new LinkBlockSpace(space, "(link-block-" + id.ToString() + ")").GetUnit().NewVariable("(value)");
        context.GetScope().Add(value);
        value.SetExpression(new LinkNode(target));
        return new ExpressionWrapper(value);
    }

    public override string ToString()
    {
        return "Block.link(" + target?.ToString() + ")";
    }
}

/// <summary>
/// Represents linking a block by priority.
/// </summary>
public class LinkBlockByPriority : ExpressionTranslator
{
    private static long linkPriorityCounter = 1L;

    private readonly Operand target;

    private readonly Operand priority;

    /// <summary>
    /// Initializes a new instance of the LinkBlockByPriority class.
    /// </summary>
    /// <param name="target">The linked operand.</param>
    /// <param name="priority">The priority operand.</param>
    public LinkBlockByPriority(Operand target, Operand priority)
    {
        this.target = target;
        this.priority = priority;
    }

    public override Operand Translate(EvalContext context)
    {
        // Like LinkBlock, the eager form ignores both operands and returns an eagerly evaluated
        // empty block.
        return new EmptyBlock().EvaluateEager(context);
    }

    public override Operand TranslateDirect(EvalContext context)
    {
        Space space = context.GetSpace();
        long id = linkPriorityCounter++;
        // Uses the same LinkBlockSpace type as LinkBlock but a separate counter and the prefix
        // "(link-block-by-priority-", so the two kinds of names stay distinct.
        EvalContext value = new LinkBlockSpace(space, "(link-block-by-priority-" + id.ToString() + ")").GetUnit().NewVariable("(value)");
        context.GetScope().Add(value);
        value.SetExpression(new LinkByPriorityNode(target, priority));
        return new ExpressionWrapper(value);
    }

    public override string ToString()
    {
        return "Block.linkByPriority(" + target?.ToString() + ", " + priority?.ToString() + ")";
    }
}

/// <summary>
/// Represents the average residence time of a link chain.
/// </summary>
public class LinkChainAverageResidenceTime : ComputedExpression
{
    private readonly Operand chain;

    /// <summary>
    /// Initializes a new instance of the LinkChainAverageResidenceTime class.
    /// </summary>
    /// <param name="chain">The link chain.</param>
    public LinkChainAverageResidenceTime(Operand chain)
    {
        this.chain = chain;
    }

    public override Operand Translate(EvalContext context)
    {
        // The assertion is active because TRACE is defined. After it, the eager result is a NaN
        // constant whatever the chain is.
        Trace.Assert(context.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");
        return new DoubleConstant(double.NaN).EvaluateEager(context);
    }

    public override Operand TranslateDirect(EvalContext context)
    {
        Trace.Assert(context.GetSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");
        // The lazy form creates no variable. It returns a new instance over the lazily translated
        // chain, so scripting and CodeDom generation can still use it later.
        return new LinkChainAverageResidenceTime(chain.TranslateDirect(context));
    }

    public override TypeRef ResultKind()
    {
        // Infers from the chain's result kind: a link chain gives a scalar, anything else gives
        // Unknown without an error.
        if (ActionShape.IsLinkChain(chain.ResultKind().GetShape())) {
            return new TypeRef(ActionShape.Scalar);
        }
        return TypeRef.Unknown;
    }

    public override TypeRef RequireKind()
    {
        // Checked counterpart of ResultKind: a non-chain operand raises CompilationError instead
        // of returning Unknown.
        if (ActionShape.IsLinkChain(chain.RequireKind().GetShape())) {
            return new TypeRef(ActionShape.Scalar);
        }
        throw new CompilationError(chain, "Expected the LinkChain entity");
    }

    public override string ToScript(string source)
    {
        // The doubled braces produce literal braces in the script; {0} is replaced by the chain's
        // own script for the same source variable.
        return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.LinkChainAverageResidenceTimeBlockExpression (r));\n}})", chain.ToScript(source));
    }

    public override ValueExpression CreateCodeExpression()
    {
        return new ResidenceTimeExpression(this);
    }

    public override ValueExpression CreateCodeExpression(CodeExpression[] codes)
    {
        return new ResidenceTimeExpression(this, codes);
    }

    public override string ToString()
    {
        return "LinkChain.averageResidenceTime(" + chain?.ToString() + ")";
    }

    /// <summary>
    /// The CodeDom expression of the average residence time.
    /// </summary>
    protected class ResidenceTimeExpression : ArgumentExpression, ValueExpression
    {
        private readonly ChainExpression wrappedExpression;

        public ResidenceTimeExpression(LinkChainAverageResidenceTime owner)
        {
            // The cast requires the chain to produce a ChainExpression; any other type throws
            // InvalidCastException when this instance is constructed.
            wrappedExpression = (ChainExpression)owner.chain.CreateCodeExpression();
        }

        public ResidenceTimeExpression(LinkChainAverageResidenceTime owner, CodeExpression[] codes)
        {
            wrappedExpression = (ChainExpression)owner.chain.CreateCodeExpression(codes);
        }

        public virtual CodeExpression BuildCodeExpression()
        {
            // The average residence time is computed by CodeHelpers from the wrapped chain
            // expression; BuildStatement and BuildAssignment both rebuild it through this method.
            return CodeHelpers.AverageResidenceTime(wrappedExpression);
        }

        public virtual CodeExpression BuildStatement()
        {
            // Each call builds a new code expression before converting it, so statement and
            // assignment forms do not share one instance.
            return Moments.AsStatement(BuildCodeExpression());
        }

        public virtual CodeExpression BuildAssignment()
        {
            return Moments.AsAssignment(BuildCodeExpression());
        }
    }
}
