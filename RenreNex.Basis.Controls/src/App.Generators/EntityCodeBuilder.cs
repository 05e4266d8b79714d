/*
 * Emits the CodeDOM field, initialization and access code for a facility data unit, stored in a
 * field named entity plus the unit's id. When the unit's context has a layer, that layer decides
 * the field's container type and wraps creation in its declaration block. Element access goes
 * through RenderWithArgs and extra assignments through Assign. Creation declares a ref cell and
 * points the field at a lazy facility reading that cell. It then registers an action on run0 that
 * creates the facility at start time and stores it into the cell.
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

public class EntityCodeBuilder : CodeGenBase {

    /// <summary>
    /// Returns the plain, unindexed field reference; ctx is not used.
    /// </summary>
    public static CodeExpression BuildReference(SimulationCodeTypes ctx, DataUnit m) {
        return EntityReference(m);
    }

    /// <summary>
    /// Meant only for units that have a layer, as the assertion enforces; the layer combines the
    /// field reference with the caller's source expressions into an element access.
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
        
        // With a layer, ResolveType turns the lazy facility type into the layer's container type;
        // without one the field holds a single lazy facility.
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
            // Creation statements go into the block that Declare returns, and then that block's
            // statements are appended, so creation runs inside whatever Declare builds around the
            // field.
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
    
    public static void AddNothing(
        CodeStatementCollection statements, 
        SimulationCodeTypes ctx, 
        CodeGenOptions ha, 
        DataUnit m) {
    }

    public static void AddEntityAssignment(
        CodeStatementCollection statements,
        SimulationCodeTypes ctx, 
        CodeGenOptions ha, 
        DataUnit m) {
        // Produces statements only when the unit has a layer; the layer's Assign builds them from
        // the plain field reference.
        AddIndexAssignment(statements, ctx, ha, m);
    }

    static void AddCreation(
        CodeStatementCollection statements, 
        SimulationCodeTypes ctx,
        CodeGenOptions ha, 
        DataUnit m) {
        
        IExpressionNode index = m.GetContext().GetLayer();
        // Parameters is only queried when there is a layer; otherwise sources stays null and the
        // target remains the whole field.
        CodeExpression[] sources = index != null ? index.Parameters() : null;
        CodeExpression myvar = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), EntityName(m));
        
        if (index != null) {
            // With a layer, the assignment target becomes an element access built from the layer's
            // parameters.
            myvar = index.RenderWithArgs(ctx, sources, myvar);
        }
        
        CodeTypeReferenceExpression facility = ctx.FacilityModuleExpression();
        CodeExpression eventive = ctx.EventiveModuleExpression();
        CodeExpression simulation = ctx.SimulationModuleExpression();
        CodeExpression mapType = new CodeTypeReferenceExpression(typeof(FSharpMap<string, object>));
        // The generic argument is written into the method name text rather than given as a CodeDOM
        // type argument.
        string createName = "Create<" + global::Core.CodeGenerator.GenerateExpression(mapType) + ">";
        CodeExpression expr2 =
            new CodeMethodInvokeExpression(facility, createName, Array.Empty<CodeExpression>());
        CodeExpression expr3 =
            new CodeMethodInvokeExpression(eventive, "RunInStartTime", expr2);
        CodeExpression expr6x =
            new CodeArgumentReferenceExpression("entity");
        // entityRef0.Value
        CodeExpression expr7x =
            new CodePropertyReferenceExpression(
                new CodeArgumentReferenceExpression("entityRef" + m.GetId().ToString()),
                "Value");
        // The lambda handed to the lazy type reads entityRef<id>.Value, which holds nothing until
        // the action registered below stores the created facility.
        string expr8x = global::Core.CodeGenerator.GenerateExpression(expr7x);
        string expr9x = "() => " + expr8x;
        CodeExpression expr10x =
            new CodeObjectCreateExpression(
                EntityType(ctx, m),
                new CodeSnippetExpression(expr9x));
        CodePrimitiveExpression expr11x =
            new CodePrimitiveExpression(null);
        CodeStatement expr12x =
            new CodeAssignStatement(expr7x, expr6x);
        CodeMethodReturnStatement expr13x =
            new CodeMethodReturnStatement(expr11x);
        // entity => { entityRef0.Value = entity; return null; }
        string expr3x = global::Core.CodeGenerator.GenerateStatement(expr12x);
        // The null return serves as the Unit result that the MapDelegate<..., Unit> instantiation
        // requires.
        string expr4x = global::Core.CodeGenerator.GenerateStatement(expr13x);
        CodeExpression expr2x =
            new CodeSnippetExpression("entity => {\n" + expr3x + expr4x + " }");
        CodeExpression expr3xx =
            ctx.FacilityTypeExpression();
        CodeTypeReferenceExpression expr1xx = new CodeTypeReferenceExpression(typeof(Unit));
        string expr4xx = global::Core.CodeGenerator.GenerateExpression(expr3xx);
        string expr5xx = global::Core.CodeGenerator.GenerateExpression(expr1xx);
        string expr6xx = "MapDelegate<" + expr4xx + ", " + expr5xx + ">";
        // The storing lambda comes first and the start-time creation second; the facility and Unit
        // type names are spliced into the method name as text.
        CodeExpression expr0xx =
            new CodeMethodInvokeExpression(simulation, expr6xx, expr2x, expr3);
        // run0 is referenced only by name, so a variable of that name must be in scope wherever
        // these statements end up.
        CodeExpression expr1x0 =
            new CodeMethodInvokeExpression(
                new CodeArgumentReferenceExpression("run0"),
                "AddAction",
                expr0xx);
        CodeExpression primitive =
            new CodePrimitiveExpression(null);
        CodeExpression newobj =
            new CodeObjectCreateExpression(ctx.FacilityRefType(), primitive);
        // The ref local must come first because both the lazy lambda and the action text refer to
        // it by name; e.g. for id 7 the output declares entityRef7, assigns this.entity7 (or its
        // element), then adds the action.
        statements.Add(new CodeVariableDeclarationStatement(ctx.FacilityRefType(),
            "entityRef" + m.GetId().ToString(), newobj));
        statements.Add(new CodeAssignStatement(myvar, expr10x));
        statements.Add(new CodeExpressionStatement(expr1x0));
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
        // Must build the same text as EntityReference, since the field is declared under this name
        // and read through that reference.
        return "entity" + m.GetId().ToString();
    }

    protected static CodeExpression EntityReference(DataUnit m) {
        return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "entity" + m.GetId().ToString());
    }

    protected static CodeTypeReference EntityType(SimulationCodeTypes ctx, DataUnit m) {
        // Every unit gets the same lazy facility type; m is not consulted.
        return ctx.LazyFacilityType();
    }

}
