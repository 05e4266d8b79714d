/*
 * Three-operand version of the invocation node. It keeps a three-argument function, its three
 * operands and the context it was created in. Compile, EmitInto and the lookup methods use only
 * the stored context and the caller's context; none of them read the operands. The function and
 * operands are used only when CreateInvoker packs them into an Invoke3Expression. ToString gives a
 * fixed label, "invoke3..", so instances cannot be told apart by it.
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

public class Invoke3Step : InvokeBase
{
    /// <summary>
    /// Set once in the constructor and read by every lookup below; the constructor does not check
    /// it or any other argument for null.
    /// </summary>
    EvalContext context;
    Func<Operand, Operand, Operand, Operand> function;
    Operand first;
    Operand second;
    Operand third;

    public Invoke3Step(EvalContext context, Func<Operand, Operand, Operand, Operand> function, Operand first, Operand second, Operand third)
    {
        this.context = context;
        this.function = function;
        this.first = first;
        this.second = second;
        this.third = third;
    }

    public override ExpressionNode Compile(EvalContext context)
    {
        // The caller's context receives the stored context's aD() value through v().F, and the
        // same call's result is wrapped again for the returned node.
        context.v().F(this.context.aD());
        return new WrappedExpression(context, new ExpressionWrapper(this.context.aD()));
    }

    public override ExpressionNode EmitInto(EvalContext context)
    {
        context.v().F(this.context);
        return this;
    }

    public override TypeRef ResolveType()
    {
        // ResolveType and ResolveElementType both ask the stored context's Z(), using r() and S()
        // respectively.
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
        return this.context.Z().A();
    }

    public override ValueExpression GetValueExpression(CodeExpression[] arguments)
    {
        return this.context.Z().A(arguments);
    }

    /// <summary>
    /// The statement-generation overrides add nothing, so code emitted for this node comes from
    /// elsewhere.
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
        return "invoke3..";
    }

    public override Operand CreateInvoker()
    {
        // The stored context is left out here; the new expression gets only the function and the
        // three operands in order.
        return new Invoke3Expression(this.function, this.first, this.second, this.third);
    }
}
