/*
 * Four-operand version of the invocation node, the widest of the set. It holds a function taking
 * four operands, those operands and the context it was created in. Every type, element-type, name
 * and value query is answered by the stored context. Compile and EmitInto pass that context's data
 * into whatever context the caller gives. The CodeDom overrides do nothing. CreateInvoker is the
 * only place the function and operands are used, wrapped into an Invoke4Expression.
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

public class Invoke4Step : InvokeBase
{
    /// <summary>
    /// Distinct from the context parameters of Compile and EmitInto; they reach this field only as
    /// this.context.
    /// </summary>
    EvalContext context;
    Func<Operand, Operand, Operand, Operand, Operand> function;
    Operand first;
    Operand second;
    Operand third;
    Operand fourth;

    public Invoke4Step(EvalContext context, Func<Operand, Operand, Operand, Operand, Operand> function, Operand first, Operand second, Operand third, Operand fourth)
    {
        this.context = context;
        this.function = function;
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
    }

    public override ExpressionNode Compile(EvalContext context)
    {
        // aD() on the stored context runs twice, once for F and once for the returned wrapper. The
        // WrappedExpression is built with the caller's context, not the stored one.
        context.v().F(this.context.aD());
        return new WrappedExpression(context, new ExpressionWrapper(this.context.aD()));
    }

    public override ExpressionNode EmitInto(EvalContext context)
    {
        // Returns this same node after F receives the stored context, so callers keep the original
        // invocation rather than a wrapper.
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
        // Name resolution goes straight to A on the stored context, with the name passed
        // unchanged.
        return this.context.A(name);
    }

    public override ValueExpression GetValueExpression()
    {
        return this.context.Z().A();
    }

    public override ValueExpression GetValueExpression(CodeExpression[] arguments)
    {
        return this.context.Z().A(arguments);
    }

    /// <summary>
    /// Empty CodeDom overrides; the collections passed in come back as they went in.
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
        return "invoke4..";
    }

    public override Operand CreateInvoker()
    {
        // Operands go in constructor order, first through fourth; the stored context is not passed
        // on.
        return new Invoke4Expression(this.function, this.first, this.second, this.third, this.fourth);
    }
}
