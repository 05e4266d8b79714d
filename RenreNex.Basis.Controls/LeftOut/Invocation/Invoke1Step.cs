/*
 * Holds a one-operand function, its operand and the evaluation context it was created in, and
 * answers expression-tree queries for that call. Type, element type, name and value lookups all go
 * to the stored context, not to any context passed in. Compile and EmitInto hand the stored
 * context's data to the caller's context. CreateInvoker is where the function and operand leave
 * this object, packed into an Invoke1Expression.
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

public class Invoke1Step : InvokeBase
{
    /// <summary>
    /// Context captured at construction. The methods below read it as this.context because the
    /// parameter of Compile and EmitInto has the same name and shadows it.
    /// </summary>
    EvalContext context;
    Func<Operand, Operand> function;
    Operand first;

    public Invoke1Step(EvalContext context, Func<Operand, Operand> function, Operand first)
    {
        this.context = context;
        this.function = function;
        this.first = first;
    }

    public override ExpressionNode Compile(EvalContext context)
    {
        // aD() is called on the stored context twice: once here for F on the caller's v(), and
        // again below for the wrapper. The returned node is built with the caller's context around
        // the stored context's value.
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
    /// These CodeDom overrides leave the given collections unchanged for this node.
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
        return "invoke..";
    }

    public override Operand CreateInvoker()
    {
        // Only the function and operand go into the invoker; the stored context does not.
        return new Invoke1Expression(this.function, this.first);
    }
}
