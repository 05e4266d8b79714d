/*
 * Emits the CodeDOM field, initialization and access code for a queue data unit backed by a link
 * chain. Its field is named entity plus the unit's id. An optional layer on the unit's context
 * supplies the field's container type, a declaration block around creation, indexed access and
 * extra assignments. Creation is driven by AddQueuedInitialization, which takes a queueing
 * strategy. The strategy picks which link-chain factory is called at start time. The result
 * reaches the field through a ref cell that a lazy link-chain value reads.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Core;
using ModelGraph;
using Model;

namespace App.Generators;

public class QueueCodeBuilder : CodeGenBase {

    /// <summary>
    /// Returns the plain, unindexed field reference; ctx is not used.
    /// </summary>
    public static CodeExpression BuildReference(SimulationCodeTypes ctx, DataUnit m) {
        return EntityReference(m);
    }

    /// <summary>
    /// Valid only for layered units, as the assertion enforces; the layer turns the field reference
    /// and the caller's sources into an element access.
    /// </summary>
    public static CodeExpression BuildCall(SimulationCodeTypes ctx, DataUnit m, CodeExpression[] sources) {
        IExpressionNode index = m.GetContext().GetLayer();
        Trace.Assert(index != null, "index != null");
        return index.RenderWithArgs(ctx, sources, EntityReference(m));
    }

    public static void AddField(
        CodeTypeMemberCollection fields,
        SimulationCodeTypes ctx,
        CodeGenOptions ha, 
        DataUnit m) {

        // Declares the field under EntityName so that EntityReference finds it; a layer swaps the
        // lazy link-chain type for its own container type via ResolveType.
        IExpressionNode index = m.GetContext().GetLayer();
        CodeTypeReference tref = EntityType(ctx, m);

        if (index != null) {
            tref = index.ResolveType(tref);
        }
        
        CodeMemberField fi = 
            new CodeMemberField(
                tref,
                EntityName(m));
        
        fields.Add(fi);
    }
    
    public static void AddQueuedInitialization(
        CodeStatementCollection statements, 
        SimulationCodeTypes ctx, 
        CodeGenOptions ha, 
        DataUnit m,
        Option strategy) {
        IExpressionNode index = m.GetContext().GetLayer();
        if (index != null) {
            // With a layer, creation is written into the block Declare returns, and that block's
            // statements are appended so creation sits inside it; without one, creation goes
            // straight into statements.
            StatementBlock b = index.Declare(ctx, EntityReference(m), EntityType(ctx, m));
            AddQueuedCreation(b.StatementCollection(), ctx, ha, m, strategy);
            statements.AddRange(b.Statements());
        } else {
            AddQueuedCreation(statements, ctx, ha, m, strategy);
        }
    }

    /// <summary>
    /// Emits no statements for any input.
    /// </summary>
    public static void AddIndexed(CodeStatementCollection statements, SimulationCodeTypes ctx, CodeGenOptions ha, int i, DataUnit m) {
    }        
    
    /// <summary>
    /// Emits no statements; queue creation happens only through AddQueuedInitialization.
    /// </summary>
    public static void AddInitialization(
        CodeStatementCollection statements, 
        SimulationCodeTypes ctx, 
        CodeGenOptions ha, 
        DataUnit m) {
    }

    public static void AddNothing(
        CodeStatementCollection statements,
        SimulationCodeTypes ctx,
        CodeGenOptions ha, 
        DataUnit m) {
        // Adds the layer's Assign statements for the field, and adds nothing when the unit has no
        // layer.
        AddIndexAssignment(statements, ctx, ha, m);
    }

    static void AddQueuedCreation(
        CodeStatementCollection statements, 
        SimulationCodeTypes ctx,
        CodeGenOptions ha, 
        DataUnit m,
        Option strategy) {
        
        IExpressionNode index = m.GetContext().GetLayer();
        // sources is null when there is no layer and is then never read, because myvar stays the
        // plain field.
        CodeExpression[] sources = index != null ? index.Parameters() : null;
        CodeExpression myvar = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), EntityName(m));
        
        if (index != null) {
            myvar = index.RenderWithArgs(ctx, sources, myvar);
        }
        
        CodeTypeReferenceExpression linkChain = ctx.LinkChainModuleExpression();
        CodeExpression eventive = ctx.EventiveModuleExpression();
        CodeExpression simulation = ctx.SimulationModuleExpression();
        CodeExpression mapType = new CodeTypeReferenceExpression(typeof(FSharpMap<string, object>));
        // The strategy chooses the factory name and the generic argument is appended as text, e.g.
        // Value2 gives CreateUsingSIRO<...FSharpMap...>.
        string createName = StrategyMethodName(strategy) + "<" + global::Core.CodeGenerator.GenerateExpression(mapType) + ">";
        CodeExpression expr2 =
                new CodeMethodInvokeExpression(
                    linkChain,
                    createName,
                    Array.Empty<CodeExpression>());
        // The factory call is wrapped in RunInStartTime so the chain is created in the
        // simulation's start time.
        CodeExpression expr1 =
            new CodeMethodInvokeExpression(eventive, "RunInStartTime", expr2);
        CodeExpression expr4 =
            new CodeArgumentReferenceExpression("entity");
        // entityRef0.Value
        CodeExpression expr5 =
            new CodePropertyReferenceExpression(
                new CodeArgumentReferenceExpression("entityRef" + m.GetId().ToString()),
                "Value");
        // Renders entityRef<id>.Value to text for the lazy value's lambda; the cell has no content
        // until the action built below stores the chain.
        string expr6 = global::Core.CodeGenerator.GenerateExpression(expr5);
        string expr7 = "() => " + expr6;
        CodeExpression expr8 =
            new CodeObjectCreateExpression(
                EntityType(ctx, m),
                new CodeSnippetExpression(expr7));
        CodePrimitiveExpression expr9 =
            new CodePrimitiveExpression(null);
        CodeStatement expr10 =
            new CodeAssignStatement(
                expr5,
                expr4);
        CodeMethodReturnStatement expr11 =
            new CodeMethodReturnStatement(expr9);
        // entity => { entityRef0.Value = entity; return null; }
        string expr12 = global::Core.CodeGenerator.GenerateStatement(expr10);
        // Returning null supplies the Unit result demanded by MapDelegate<LinkChainType, Unit>.
        string expr13 = global::Core.CodeGenerator.GenerateStatement(expr11);
        CodeExpression expr3 =
            new CodeSnippetExpression("entity => {\n" + expr12 + expr13 + " }");
        CodeExpression expr14 =
            ctx.LinkChainTypeExpression();
        CodeTypeReferenceExpression expr15 = new CodeTypeReferenceExpression(typeof(Unit));
        string expr16 = global::Core.CodeGenerator.GenerateExpression(expr14);
        string expr17 = global::Core.CodeGenerator.GenerateExpression(expr15);
        string expr18 = "MapDelegate<" + expr16 + ", " + expr17 + ">";
        // Maps the start-time creation through the storing lambda, with the chain and Unit type
        // names written into the method name.
        CodeExpression expr0 =
            new CodeMethodInvokeExpression(simulation, expr18, expr3, expr1);
        // run0 is referenced only by name and must exist in the scope that receives these
        // statements.
        CodeExpression expr19 =
            new CodeMethodInvokeExpression(
                new CodeArgumentReferenceExpression("run0"),
                "AddAction",
                expr0);
        CodeExpression primitive =
            new CodePrimitiveExpression(null);
        CodeExpression newobj =
            new CodeObjectCreateExpression(ctx.LinkChainRefType(), primitive);
        // The ref local is emitted before the field assignment and the action because both refer
        // to it by name; e.g. id 4 yields entityRef4 and this.entity4.
        statements.Add(new CodeVariableDeclarationStatement(ctx.LinkChainRefType(),
                                                            "entityRef" + m.GetId().ToString(), newobj));
        statements.Add(new CodeAssignStatement(myvar, expr8));
        statements.Add(new CodeExpressionStatement(expr19));
    }

    static void AddIndexAssignment(
        CodeStatementCollection statements, 
        SimulationCodeTypes ctx,
        CodeGenOptions ha, 
        DataUnit m) {
        
        IExpressionNode index = m.GetContext().GetLayer();
        if (index != null) {
            CodeExpression myvar = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), EntityName(m));
            statements.AddRange(index.Assign(ctx, myvar));
        }
    }

    protected static string EntityName(DataUnit m) {
        // Must produce the same text as EntityReference, since the declared field and its
        // references have to match.
        return "entity" + m.GetId().ToString();
    }

    protected static CodeExpression EntityReference(DataUnit m) {
        return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "entity" + m.GetId().ToString());
    }

    protected static CodeTypeReference EntityType(SimulationCodeTypes ctx, DataUnit m) {
        // Every queue unit uses the lazy link-chain type; m is not consulted.
        return ctx.LazyLinkChainType();
    }

    static string StrategyMethodName(Option strategy) {
        // Maps each of the four strategy values to its factory method name; any other value throws
        // InvalidOperationException, so generation stops instead of emitting an unknown call.
        switch (strategy) {
            case Option.Value0:
                return "CreateUsingFCFS";
            case Option.Value1:
                return "CreateUsingLCFS";
            case Option.Value2:
                return "CreateUsingSIRO";
            case Option.Value3:
                return "CreateUsingPriorities";
            default:
                throw new InvalidOperationException();
        }
    }
}
