/*
 * Emits the CodeDOM field, initialization and access code for a storage data unit backed by a
 * queue. Its field is named entity plus the unit's id. When the unit's context has a layer, the
 * layer supplies the field's container type, wraps creation in its declaration block, and renders
 * element access and assignments. Creation assigns the field a lazy queue that reads a ref cell.
 * It then registers an action on run0 that creates the queue at start time and stores it into that
 * cell.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

using Microsoft.FSharp.Core;

using Core;
using ModelGraph;
using Model;

namespace App.Generators;

public class StorageCodeBuilder : CodeGenBase {

    /// <summary>
    /// Returns the plain field reference; ctx is not used.
    /// </summary>
    public static CodeExpression BuildReference(SimulationCodeTypes ctx, DataUnit m) {
        return EntityReference(m);
    }

    /// <summary>
    /// Only for layered units, as the assertion enforces; the layer combines the field reference
    /// with the caller's sources into an element access.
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

        // ResolveType replaces the lazy queue type with the layer's container type when a layer
        // exists; otherwise the field holds one lazy queue.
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

    public static void AddInitialization(
        CodeStatementCollection statements,
        SimulationCodeTypes ctx, 
        CodeGenOptions ha, 
        DataUnit m) {
        
        IExpressionNode index = m.GetContext().GetLayer();
        if (index != null) {
            // Creation is written into the block Declare returns, and that block's statements are
            // appended, so creation runs inside whatever the layer declares.
            StatementBlock b = index.Declare(ctx, EntityReference(m), EntityType(ctx, m));
            AddCreation(b.StatementCollection(), ctx, ha, m);
            statements.AddRange(b.Statements());
        } else {
            AddCreation(statements, ctx, ha, m);
        }
    }
    
    /// <summary>
    /// Emits no statements for any input.
    /// </summary>
    public static void AddIndexed(CodeStatementCollection statements, SimulationCodeTypes ctx, CodeGenOptions ha, int i, DataUnit m) {
    }

    /// <summary>
    /// Emits no statements for any input.
    /// </summary>
    public static void AddNothing(CodeStatementCollection statements, SimulationCodeTypes ctx, CodeGenOptions ha, DataUnit m) {
    }
    
    public static void AddEntityAssignment(
        CodeStatementCollection statements,
        SimulationCodeTypes ctx, 
        CodeGenOptions ha, 
        DataUnit m) {
        // Delegates to AddIndexAssignment, which emits statements only for layered units.
        AddIndexAssignment(statements, ctx, ha, m);
    }
    
    static void AddCreation(
        CodeStatementCollection statements, 
        SimulationCodeTypes ctx, 
        CodeGenOptions ha, 
        DataUnit m) {

        IExpressionNode index = m.GetContext().GetLayer();
        // sources is null without a layer and then unused, since the target stays the whole field.
        CodeExpression[] sources = index != null ? index.Parameters() : null;
        CodeExpression myvar = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), EntityName(m));
        
        if (index != null) {
            myvar = index.RenderWithArgs(ctx, sources, myvar);
        }
        
        CodeTypeReferenceExpression expr2 = ctx.QueueModuleExpression();
        CodeExpression expr5 =
            ctx.EventiveModuleExpression();
        CodeExpression expr6 =
            ctx.SimulationModuleExpression();
        // Create is called with no generic argument and is wrapped in RunInStartTime so the queue
        // is made in the start time.
        CodeExpression expr1 =
            new CodeMethodInvokeExpression(expr2, "Create", Array.Empty<CodeExpression>());
        CodeExpression expr0 =
            new CodeMethodInvokeExpression(expr5, "RunInStartTime", expr1);
        CodeExpression expr7 =
            new CodeArgumentReferenceExpression("entity");
        // entityRef0.Value
        CodeExpression expr8 =
            new CodePropertyReferenceExpression(
                new CodeArgumentReferenceExpression("entityRef" + m.GetId().ToString()),
                "Value");
        // Renders entityRef<id>.Value for the lazy queue's lambda; the cell is filled only when
        // the action registered below stores the created queue.
        string expr9 = global::Core.CodeGenerator.GenerateExpression(expr8);
        string expr10 = "() => " + expr9;
        CodeExpression expr11 =
            new CodeObjectCreateExpression(
                EntityType(ctx, m),
                new CodeSnippetExpression(expr10));
        CodePrimitiveExpression expr12 =
            new CodePrimitiveExpression(null);
        CodeStatement expr13 =
            new CodeAssignStatement(
                expr8,
                expr7);
        CodeMethodReturnStatement expr14 =
            new CodeMethodReturnStatement(expr12);
        // entity => { entityRef0.Value = entity; return null; }
        string expr15 = global::Core.CodeGenerator.GenerateStatement(expr13);
        // Returning null gives the Unit result that MapDelegate<QueueType, Unit> expects.
        string expr16 = global::Core.CodeGenerator.GenerateStatement(expr14);
        CodeExpression expr4 =
            new CodeSnippetExpression("entity => {\n" + expr15 + expr16 + " }");
        CodeExpression expr17 =
            ctx.QueueTypeExpression();
        CodeTypeReferenceExpression expr18 = new CodeTypeReferenceExpression(typeof(Unit));
        string expr19 = global::Core.CodeGenerator.GenerateExpression(expr17);
        string expr20 = global::Core.CodeGenerator.GenerateExpression(expr18);
        string expr21 = "MapDelegate<" + expr19 + ", " + expr20 + ">";
        // Maps the start-time creation through the storing lambda, with the queue and Unit type
        // names spliced into the method name.
        CodeExpression expr3 =
            new CodeMethodInvokeExpression(expr6, expr21, expr4, expr0);
        // run0 is referenced only by name, so the generated scope must define it.
        CodeExpression expr44 =
            new CodeMethodInvokeExpression(
                new CodeArgumentReferenceExpression("run0"),
                "AddAction",
                expr3);
        CodeExpression primitive =
            new CodePrimitiveExpression(null);
        CodeExpression newobj =
            new CodeObjectCreateExpression(ctx.QueueRefType(), primitive);
        // The ref local must be emitted before the assignment and the action because both refer to
        // it by name; e.g. id 5 gives entityRef5 and this.entity5 (or its element).
        statements.Add(new CodeVariableDeclarationStatement(ctx.QueueRefType(),
            "entityRef" + m.GetId().ToString(), newobj));
        statements.Add(new CodeAssignStatement(myvar, expr11));
        statements.Add(new CodeExpressionStatement(expr44));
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
        // Must produce the same text as EntityReference, or the declared field and its references
        // would not match.
        return "entity" + m.GetId().ToString();
    }

    protected static CodeExpression EntityReference(DataUnit m) {
        return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "entity" + m.GetId().ToString());
    }

    protected static CodeTypeReference EntityType(SimulationCodeTypes ctx, DataUnit m) {
        // Every storage unit uses the lazy queue type; m is not consulted.
        return ctx.LazyQueueType();
    }
 
}
