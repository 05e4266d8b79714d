/*
 * Two-operand form of the same invocation node. It keeps a function of two operands, both operands
 * and the context it was made in. Compile wraps the stored context's aD() result for the caller's
 * context, and EmitInto passes the whole stored context to F and returns this node itself.
 * Resolution queries read from the stored context through Z() or A(name). CreateInvoker builds an
 * Invoke2Expression with the operands in constructor order.
 */
using System;
using System.CodeDom;
using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using f;
using g;
using L;
using StreamAndUnlinkExpressions;
using App.Expressions;
using Blocks;
using ConstantBlocks;

namespace Invocation;

public class Invoke2Step : InvokeBase
{
    /// <summary>
    /// Shadowed inside Compile and EmitInto by their own context parameter, so only this.context
    /// reaches the stored one.
    /// </summary>
    EvalContext context;
    Func<Operand, Operand, Operand> function;
    Operand first;
    Operand second;

    public Invoke2Step(EvalContext context, Func<Operand, Operand, Operand> function, Operand first, Operand second) 
    {
        this.context = context;
        this.function = function;
        this.first = first;
        this.second = second;
    }

    public override ExpressionNode Compile(EvalContext context)
    {
        context.v().F(this.context.aD());
        return new WrappedExpression(context, new ExpressionWrapper(this.context.aD()));
    }

    public override ExpressionNode EmitInto(EvalContext context)
    {
        // Unlike Compile, this hands over the stored context itself rather than its aD() value,
        // and returns this node instead of a new wrapper.
        context.v().F(this.context);
        return this;
    }

    public override TypeRef ResolveType()
    {
        return this.context.Z().r();
    }

    public override TypeRef ResolveElementType()
    {
        return this.context.Z().S();
    }

    public override string ResolveName(string name)
    {
        return this.context.A(name);
    }

    public override ValueExpression GetValueExpression()
    {
        // Both GetValueExpression overloads ask Z() of the stored context; the overload with
        // arguments passes the CodeExpression array through unchanged.
        return this.context.Z().A();
    }

    public override ValueExpression GetValueExpression(CodeExpression[] arguments)
    {
        return this.context.Z().A(arguments);
    }

    /// <summary>
    /// No members or statements are generated here; each of these overrides returns without
    /// touching its collection.
    /// </summary>
    public override void PopulateMembers(CodeTypeMemberCollection members, GenOptions options)
    {
    }

    public override void GenerateStatements(CodeStatementCollection statements, GenOptions options)
    {
    }

    public override void GenerateStatementsAt(CodeStatementCollection statements, GenOptions options, int index)
    {
    }

    public override void EmitStatements(CodeStatementCollection statements, GenOptions options)
    {
    }

    public override void EmitTrailer(CodeStatementCollection statements, GenOptions options)
    {
    }

    public override string ToString()
    {
        return "invoke2..";
    }

    public override Operand CreateInvoker()
    {
        // first and second keep their order, so the function receives them in the order given to
        // the constructor.
        return new Invoke2Expression(this.function, this.first, this.second);
    }
}
