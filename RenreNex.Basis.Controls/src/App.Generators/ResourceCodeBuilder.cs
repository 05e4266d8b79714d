/*
 * Emits the CodeDOM field, initialization and access code for a resource data unit backed by a
 * match chain. Its field is named entity plus the unit's id. If the unit's context has a layer,
 * the layer supplies the field's container type, a declaration block around creation, element
 * access and assignment statements. Creation points the field at a lazy match chain that reads a
 * ref cell. It then registers an action on run0 that creates the chain and stores it in that cell.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

using Microsoft.FSharp.Core;

using Core;
using ModelGraph;
using Model;

namespace App.Generators;

public class ResourceCodeBuilder : CodeGenBase {

    /// <summary>
    /// Returns the plain field reference; ctx is not used.
    /// </summary>
    public static CodeExpression BuildReference(SimulationCodeTypes ctx, DataUnit m) {
        return EntityReference(m);
    }

    /// <summary>
    /// Only for layered units, which the assertion enforces; the layer renders an element access
    /// from the field and the caller's sources.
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

        // Without a layer the field is a single lazy match chain; with one, ResolveType supplies
        // the layer's container type for it.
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
            // Creation statements are built inside the block Declare returns, and that block is
            // what gets appended, so the layer controls the scope creation runs in.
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
        // Delegates to AddIndexAssignment, which adds statements only when there is a layer.
        AddIndexAssignment(statements, ctx, ha, m);
    }
    
    static void AddCreation(
        CodeStatementCollection statements, 
        SimulationCodeTypes ctx, 
        CodeGenOptions ha, 
        DataUnit m) {

        IExpressionNode index = m.GetContext().GetLayer();
        // With no layer, sources stays null and goes unused because the target remains the whole
        // field.
        CodeExpression[] sources = index != null ? index.Parameters() : null;
        CodeExpression myvar = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), EntityName(m));
        
        if (index != null) {
            myvar = index.RenderWithArgs(ctx, sources, myvar);
        }
        
        CodeTypeReferenceExpression expr2 = ctx.MatchChainModuleExpression();
        CodeExpression expr5 =
            ctx.SimulationModuleExpression();
        // Create is called without a generic argument here, and this call is passed directly to
        // MapDelegate with no RunInStartTime wrapper.
        CodeExpression expr6 =
            new CodeMethodInvokeExpression(expr2, "Create", Array.Empty<CodeExpression>());
        CodeExpression expr7 =
            new CodeArgumentReferenceExpression("entity");
        // entityRef0.Value
        CodeExpression expr8 =
            new CodePropertyReferenceExpression(
                new CodeArgumentReferenceExpression("entityRef" + m.GetId().ToString()),
                "Value");
        // Renders entityRef<id>.Value for the lazy value's lambda; the cell is filled only by the
        // action registered below.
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
        // The null return acts as the Unit result required by MapDelegate<MatchChainType, Unit>.
        string expr16 = global::Core.CodeGenerator.GenerateStatement(expr14);
        CodeExpression expr4 =
            new CodeSnippetExpression("entity => {\n" + expr15 + expr16 + " }");
        CodeExpression expr17 =
            ctx.MatchChainTypeExpression();
        CodeTypeReferenceExpression expr18 = new CodeTypeReferenceExpression(typeof(Unit));
        string expr19 = global::Core.CodeGenerator.GenerateExpression(expr17);
        string expr20 = global::Core.CodeGenerator.GenerateExpression(expr18);
        string expr21 = "MapDelegate<" + expr19 + ", " + expr20 + ">";
        // Maps the match-chain creation through the storing lambda; type arguments are written
        // into the method name as text.
        CodeExpression expr3 =
            new CodeMethodInvokeExpression(expr5, expr21, expr4, expr6);
        // run0 is referenced only by name and must be in scope where these statements are placed.
        CodeExpression expr44 =
            new CodeMethodInvokeExpression(
                new CodeArgumentReferenceExpression("run0"),
                "AddAction",
                expr3);
        CodeExpression primitive =
            new CodePrimitiveExpression(null);
        CodeExpression newobj =
            new CodeObjectCreateExpression(ctx.MatchChainRefType(), primitive);
        // The ref local has to precede the assignment and the action because both use it by name;
        // e.g. id 2 gives entityRef2 and this.entity2.
        statements.Add(new CodeVariableDeclarationStatement(ctx.MatchChainRefType(),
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
        // Must produce the same text as EntityReference, since the field is declared under this
        // name and read through that reference.
        return "entity" + m.GetId().ToString();
    }

    protected static CodeExpression EntityReference(DataUnit m) {
        return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "entity" + m.GetId().ToString());
    }

    protected static CodeTypeReference EntityType(SimulationCodeTypes ctx, DataUnit m) {
        // All resource units share the lazy match-chain type; m is not consulted.
        return ctx.LazyMatchChainType();
    }
 
}
