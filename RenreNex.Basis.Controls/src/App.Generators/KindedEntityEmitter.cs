/*
 * Emits CodeDOM fields and statements for an entity whose types are chosen from its parent's style
 * mask. Four helpers test the mask in the same order: Sized, Optional, Weak, Global, Lazy, Static.
 * Between them they pick the value conversion, the Ref type expression, the lazy field type and
 * the holder type, so all four stay consistent for one parent, and a mask matching none of the
 * tests throws InvalidOperationException. Declaration code declares a holder of the element type
 * and sets the field to a lazy object reading it. It also registers on run0 an action that writes
 * Ref.Create of the converted parent value into the holder. Indexed entities go through the
 * context's layer for the field type, element addressing and extra assignment statements.
 */
using System;
using System.Diagnostics;
using System.CodeDom;

using Simulation.Qualeto;
using Simulation.Qualeto.Results;

using Core;
using ModelGraph;
using Model;
using CacheMetricExpressions;

namespace App.Generators
{
    public class KindedEntityEmitter: CodeGenBase
    {
	    /// <summary>
	    /// Returns the field name AddEntityField declares, so id 3 gives this.entity3.
	    /// </summary>
	    public static CodeExpression CreateFieldReference(SimulationCodeTypes generator, DataUnit entity)
	    {
		    return GetEntityFieldReference(entity);
	    }

	    /// <summary>
	    /// Trace.Assert reports a failure when the entity's context has no layer; otherwise the
	    /// layer wraps this.entityN with the given index expressions.
	    /// </summary>
	    public static CodeExpression CreateIndexedReference(SimulationCodeTypes generator, DataUnit entity, CodeExpression[] arguments)
	    {
		    var localIndexWithBrackets = entity.GetContext().GetLayer();
		    Trace.Assert(localIndexWithBrackets != null, "index != null");
		    return localIndexWithBrackets.RenderWithArgs(generator, arguments, GetEntityFieldReference(entity));
	    }

	    public static void AddEntityField(
		    CodeTypeMemberCollection members,
		    SimulationCodeTypes generator,
		    CodeGenOptions model,
            DataUnit entity,
		    DataUnit parent)
	    {
            // The field type comes from the parent's mask, not the entity's: a Sized parent gives
            // LazyIntRefType, which a layer may then replace through ResolveType.
            var localIndexWithBrackets = entity.GetContext().GetLayer();
            var localEntityType = GetTypeReference(generator, parent);
            if (localIndexWithBrackets != null)
            {
                localEntityType = localIndexWithBrackets.ResolveType(localEntityType);
            }
            var localEntityField = new CodeMemberField(localEntityType, GetEntityFieldName(entity));
            members.Add(localEntityField);
	    }

	    public static void AddEntityStatements(
		    CodeStatementCollection statements,
		    SimulationCodeTypes generator,
		    CodeGenOptions model,
            DataUnit entity,
		    DataUnit parent)
	    {
		    var localIndexWithBrackets = entity.GetContext().GetLayer();
		    if (localIndexWithBrackets != null)
		    {
			    // Declare gets the same parent-derived lazy type that AddEntityField chose, so the
			    // container and the field agree.
			    var arr = localIndexWithBrackets.Declare(generator, GetEntityFieldReference(entity), GetTypeReference(generator, parent));
			    generateDeclarationStatements(arr.StatementCollection(), generator, model, entity, parent);
			    // Only the index's outer statements are appended here; the per-element statements
			    // were already written into arr.StatementCollection() above.
			    statements.AddRange(arr.Statements());

		    }
		    else
		    {
			    generateDeclarationStatements(statements, generator, model, entity, parent);
		    }
	    }

	    public static void AddNoOpStatements(
		    CodeStatementCollection statements,
		    SimulationCodeTypes generator,
		    CodeGenOptions model,
		    int i,
		    DataUnit entity,
		    DataUnit parent)
	    {
	    }

	    public static void AddPlaceholderStatements(
		    CodeStatementCollection statements,
		    SimulationCodeTypes generator,
		    CodeGenOptions model,
            DataUnit entity,
		    DataUnit parent)
	    {
	    }

	    public static void AddFieldInitialization(
		    CodeStatementCollection statements,
		    SimulationCodeTypes generator,
		    CodeGenOptions model,
		    DataUnit entity,
		    DataUnit parent)
	    {
		    // Only indexed entities get statements here; with no layer, generateRunStatements
		    // appends nothing.
		    generateRunStatements(statements, generator, model, entity, parent);
	    }

        /// <summary>
        /// Appends the holder declaration, the field assignment and run0.AddAction in that order,
        /// as the direct emitter does. Here, though, the parent value is converted according to the
        /// mask and passed to Ref.Create with no RunInStartTime wrapper.
        /// </summary>
        static void generateDeclarationStatements(
            CodeStatementCollection statements,
            SimulationCodeTypes generator,
            CodeGenOptions model,
            DataUnit entity,
            DataUnit parent)
        {
            var localIndexWithBrackets = entity.GetContext().GetLayer();
            // The layer parameters index both the field element and the parent's value, keeping
            // each element tied to the matching parent element.
            var localCodeArgs = localIndexWithBrackets != null ? localIndexWithBrackets.Parameters() : null;
            CodeExpression localCodeVarRef1 = new CodeFieldReferenceExpression(
                new CodeThisReferenceExpression(), GetEntityFieldName(entity));

            if (localIndexWithBrackets != null)
            {
                localCodeVarRef1 = localIndexWithBrackets.RenderWithArgs(generator, localCodeArgs, localCodeVarRef1);
            }

            var localCodeType2 = generator.RefModuleExpression();
            var localCodeVarRef5 = generator.SimulationModuleExpression();
            // ConvertValueExpression receives the parent, so the parent's mask decides which
            // operator interface renders the value; a Sized parent, for example, goes through
            // IRoundOperator.RenderNegated.
            var localCodeExpr1 = localIndexWithBrackets != null ? ConvertValueExpression(
                generator,
                parent,
                parent.GetValue().CreateIndexedExpression(generator, localCodeArgs)) : ConvertValueExpression(
                generator,
                parent,
                parent.GetValue().CreateExpression(generator));
            // The Ref module's Create call is passed straight to MapDelegate as its second
            // argument.
            var localCodeExpr2 = new CodeMethodInvokeExpression(localCodeType2, "Create", new CodeExpression[] { localCodeExpr1 });
            var localCodeExpr4 = new CodeArgumentReferenceExpression("entity");
            // CodeDOM has no lambda node, so entityRefN.Value is rendered to text for the "() =>
            // entityRefN.Value" thunk given to the lazy field's constructor.
            var localCodeExpr5 = new CodePropertyReferenceExpression(new CodeArgumentReferenceExpression("entityRef" + entity.GetId().ToString()), "Value");
            var localCode1 = global::Core.CodeGenerator.GenerateExpression(localCodeExpr5);
            var localCode2 = "() => " + localCode1;
            var localCodeExpr6 = new CodeObjectCreateExpression(GetTypeReference(generator, parent),
                                                                new CodeSnippetExpression(localCode2));
            var localCodeV1 = new CodePrimitiveExpression(null);
            var localCodeStatemnt1 = new CodeAssignStatement(localCodeExpr5, localCodeExpr4);
            var localCodeStatemnt2 = new CodeMethodReturnStatement(localCodeV1);
            var localCode3 = global::Core.CodeGenerator.GenerateStatement(localCodeStatemnt1);
            var localCode4 = global::Core.CodeGenerator.GenerateStatement(localCodeStatemnt2);
            // The action lambda stores its argument into entityRefN.Value and returns null as the
            // Unit result MapDelegate expects.
            var localCodeExpr7 = new CodeSnippetExpression(
                "entity => {\n" + localCode3 + localCode4 + " }");
            // MapDelegate's first type argument comes from the parent's mask, such as
            // RefIntExpression for Sized, so it names the type produced by Ref.Create above.
            var localCodeExpr8 = GetTypeReferenceExpression(generator, parent);
            var localCodeType4 = new CodeTypeReferenceExpression(typeof(Microsoft.FSharp.Core.Unit));
            var localCode5 = global::Core.CodeGenerator.GenerateExpression(localCodeExpr8);
            var localCode6 = global::Core.CodeGenerator.GenerateExpression(localCodeType4);
            var localCode7 = "MapDelegate<" + localCode5 + ", " + localCode6 + ">";
            var localCodeExpr9 = new CodeMethodInvokeExpression(
                localCodeVarRef5,
                localCode7,
                new CodeExpression[] { localCodeExpr7, localCodeExpr2 });
            var localCodeExpr10 = new CodeMethodInvokeExpression(
                new CodeArgumentReferenceExpression("run0"),
                "AddAction",
                new CodeExpression[] { localCodeExpr9 });
            var localCodeV2 = new CodePrimitiveExpression(null);
            // The holder uses the non-lazy element type for the same mask, such as IntRefType for
            // a Sized parent, while the field uses LazyIntRefType.
            var localCodeExpr11 = new CodeObjectCreateExpression(
                GetElementTypeReference(generator, parent),
                new CodeExpression[] { localCodeV2 });
            statements.Add(new CodeVariableDeclarationStatement(
                GetElementTypeReference(generator, parent),
                "entityRef" + entity.GetId().ToString(),
                localCodeExpr11));
            statements.Add(new CodeAssignStatement(
                localCodeVarRef1,
                localCodeExpr6));
            statements.Add(new CodeExpressionStatement(localCodeExpr10));
        }

        static void generateRunStatements(
            CodeStatementCollection statements,
            SimulationCodeTypes generator,
            CodeGenOptions model,
            DataUnit entity,
            DataUnit parent)
        {
            var localIndexWithBrackets = entity.GetContext().GetLayer();
            if (localIndexWithBrackets != null)
            {
                var localCodeVarRef1 = new CodeFieldReferenceExpression(
                    new CodeThisReferenceExpression(), GetEntityFieldName(entity));
                // The layer turns this.entityN into its own assignment statements, which are added
                // after the declaration code built by AddEntityStatements.
                statements.AddRange(localIndexWithBrackets.Assign(generator, localCodeVarRef1));
            }
        }

        protected static string GetEntityFieldName(DataUnit entity)
        {
            return "entity" + entity.GetId().ToString();
        }

        protected static CodeExpression GetEntityFieldReference(DataUnit entity)
        {
            return new CodeFieldReferenceExpression(
                new CodeThisReferenceExpression(), "entity" + entity.GetId().ToString());
        }

        /// <summary>
        /// Tests run in a fixed order and the first match wins, so a mask passing several tests
        /// takes the earliest branch. Each branch casts value to a different operator interface,
        /// and a value lacking that interface throws InvalidCastException.
        /// generateDeclarationStatements passes the parent as entity.
        /// </summary>
        protected static CodeExpression ConvertValueExpression(SimulationCodeTypes generator, DataUnit entity, ICodeGenerator value)
        {
            var mask = entity.GetStyle().GetMask();
            if (TypeMask.IsSized(mask))
            {
                return ((IRoundOperator)value).RenderNegated(generator);
            }
            if (TypeMask.IsOptional(mask))
            {
                return ((IRoundOperator)value).Render5(generator);
            }
            if (TypeMask.IsWeak(mask))
            {
                return ((ISqrtOperator)value).Render3(generator);
            }
            if (TypeMask.IsGlobal(mask))
            {
                return ((IMultiplyOperator)value).Render4(generator);
            }
            if (TypeMask.IsLazy(mask))
            {
                return ((IRangeNode)value).RenderRange(generator);
            }
            if (TypeMask.IsStatic(mask))
            {
                return ((IAbsOperator)value).Render(generator);
            }
            // Reached only when none of the six tests match; generation stops rather than emit an
            // untyped value.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Uses the same test order as ConvertValueExpression: Weak maps to
        /// RefSamplingIntStatsExpression and Global to RefSamplingDoubleStatsExpression, for
        /// example.
        /// </summary>
        protected static CodeTypeReferenceExpression GetTypeReferenceExpression(SimulationCodeTypes generator, DataUnit entity)
        {
            var mask = entity.GetStyle().GetMask();
            if (TypeMask.IsSized(mask))
            {
                return generator.RefIntExpression();
            }
            if (TypeMask.IsOptional(mask))
            {
                return generator.RefDoubleExpression();
            }
            if (TypeMask.IsWeak(mask))
            {
                return generator.RefSamplingIntStatsExpression();
            }
            if (TypeMask.IsGlobal(mask))
            {
                return generator.RefSamplingDoubleStatsExpression();
            }
            if (TypeMask.IsLazy(mask))
            {
                return generator.RefTimingIntStatsExpression();
            }
            if (TypeMask.IsStatic(mask))
            {
                return generator.RefTimingDoubleStatsExpression();
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Gives the lazy field type per mask, in the same order as the other helpers: Sized gives
        /// LazyIntRefType, Optional LazyDoubleRefType, through Static LazyDoubleTimingStatsRefType.
        /// </summary>
        protected static CodeTypeReference GetTypeReference(SimulationCodeTypes generator, DataUnit entity)
        {
            var mask = entity.GetStyle().GetMask();
            if (TypeMask.IsSized(mask))
            {
                return generator.LazyIntRefType();
            }
            if (TypeMask.IsOptional(mask))
            {
                return generator.LazyDoubleRefType();
            }
            if (TypeMask.IsWeak(mask))
            {
                return generator.LazyIntSamplingStatsRefType();
            }
            if (TypeMask.IsGlobal(mask))
            {
                return generator.LazyDoubleSamplingStatsRefType();
            }
            if (TypeMask.IsLazy(mask))
            {
                return generator.LazyIntTimingStatsRefType();
            }
            if (TypeMask.IsStatic(mask))
            {
                return generator.LazyDoubleTimingStatsRefType();
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Non-lazy counterpart of GetTypeReference for the same mask: Static gives
        /// DoubleTimingStatsRefType where GetTypeReference gives LazyDoubleTimingStatsRefType.
        /// </summary>
        protected static CodeTypeReference GetElementTypeReference(SimulationCodeTypes generator, DataUnit entity)
        {
            var mask = entity.GetStyle().GetMask();
            if (TypeMask.IsSized(mask))
            {
                return generator.IntRefType();
            }
            if (TypeMask.IsOptional(mask))
            {
                return generator.DoubleRefType();
            }
            if (TypeMask.IsWeak(mask))
            {
                return generator.IntSamplingStatsRefType();
            }
            if (TypeMask.IsGlobal(mask))
            {
                return generator.DoubleSamplingStatsRefType();
            }
            if (TypeMask.IsLazy(mask))
            {
                return generator.IntTimingStatsRefType();
            }
            if (TypeMask.IsStatic(mask))
            {
                return generator.DoubleTimingStatsRefType();
            }
            throw new InvalidOperationException();
        }
    }
}
