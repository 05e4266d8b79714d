/*
 * Emits CodeDOM fields and statements for an entity that holds a transact counter and takes no
 * parent. Its field is named "entity" plus the id and typed as the lazy transact counter type,
 * which the context's layer reshapes when present. Declaration code declares a
 * TransactCounterRefType holder and sets the field to a lazy counter reading that holder. It also
 * registers on run0 an action that runs TransactCounter.Create() inside RunInStartTime and writes
 * the result into the holder. AddFieldInitialization adds the layer's assignment statements for
 * indexed entities.
 */
using System.Diagnostics;
using System.CodeDom;

using Simulation.Qualeto;
using Simulation.Qualeto.Results;

using Core;
using ModelGraph;
using Model;

namespace App.Generators
{
    public class NullaryEntityEmitter: CodeGenBase
    {
	    /// <summary>
	    /// Builds the name AddEntityField declares, so id 4 gives this.entity4.
	    /// </summary>
	    public static CodeExpression CreateFieldReference(SimulationCodeTypes generator, DataUnit entity)
	    {
		    return GetEntityFieldReference(entity);
	    }

	    /// <summary>
	    /// Trace.Assert reports a failure when the context has no layer; otherwise the layer wraps
	    /// this.entityN with the caller's index expressions.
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
		    DataUnit entity)
	    {
            // There is no parent here, so the type comes only from the generator, then ResolveType
            // adapts it when a layer exists.
            var localIndexWithBrackets = entity.GetContext().GetLayer();
            var localEntityType = GetTypeReference(generator, entity);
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
		    DataUnit entity)
	    {
		    // With a layer, per-element statements are written into the StatementCollection of the
		    // structure that Declare returns, and only arr.Statements() is appended afterwards, so
		    // the order of these two calls matters.
		    var localIndexWithBrackets = entity.GetContext().GetLayer();
		    if (localIndexWithBrackets != null)
		    {
			    var arr = localIndexWithBrackets.Declare(generator, GetEntityFieldReference(entity), GetTypeReference(generator, entity));
			    generateDeclarationStatements(arr.StatementCollection(), generator, model, entity);
			    statements.AddRange(arr.Statements());
		    }
		    else
		    {
			    generateDeclarationStatements(statements, generator, model, entity);
		    }
	    }

	    public static void AddNoOpStatements(
		    CodeStatementCollection statements,
		    SimulationCodeTypes generator,
		    CodeGenOptions model,
		    int i,
		    DataUnit entity)
	    {
	    }

	    public static void AddPlaceholderStatements(
		    CodeStatementCollection statements,
		    SimulationCodeTypes generator,
		    CodeGenOptions model,
		    DataUnit entity)
	    {
	    }

	    public static void AddFieldInitialization(
		    CodeStatementCollection statements,
		    SimulationCodeTypes generator,
		    CodeGenOptions model,
		    DataUnit entity)
	    {
		    // Adds statements only when the entity has a layer; otherwise the collection is left
		    // unchanged.
		    generateRunStatements(statements, generator, model, entity);
	    }

        /// <summary>
        /// Appends, in order, the entityRefN holder declaration, the field assignment with a lazy
        /// counter reading entityRefN.Value, and run0.AddAction. The holder must be declared first
        /// because both lambdas name it, and the emitted code expects run0 in scope.
        /// </summary>
        static void generateDeclarationStatements(
            CodeStatementCollection statements,
            SimulationCodeTypes generator,
            CodeGenOptions model,
            DataUnit entity)
        {
            var localIndexWithBrackets = entity.GetContext().GetLayer();
            // The layer parameters are used only to address the field element, since there is no
            // parent value to index.
            var localCodeArgs = localIndexWithBrackets != null ? localIndexWithBrackets.Parameters() : null;
            CodeExpression localCodeVarRef1 = new CodeFieldReferenceExpression(
                new CodeThisReferenceExpression(), GetEntityFieldName(entity));

            if (localIndexWithBrackets != null)
            {
                localCodeVarRef1 = localIndexWithBrackets.RenderWithArgs(generator, localCodeArgs, localCodeVarRef1);
            }

            var localCodeType2 = generator.TransactCounterModuleExpression();
            var localCodeVarRef3 = generator.EventiveModuleExpression();
            var localCodeVarRef5 = generator.SimulationModuleExpression();
            // Create is called with no arguments and wrapped in the eventive module's
            // RunInStartTime; that wrapped call is MapDelegate's second argument.
            var localCodeExpr2 = new CodeMethodInvokeExpression(localCodeType2, "Create", new CodeExpression[] { });
            var localCodeExpr3 = new CodeMethodInvokeExpression(localCodeVarRef3, "RunInStartTime", new CodeExpression[] { localCodeExpr2 });
            var localCodeExpr5 = new CodeArgumentReferenceExpression("entity");
            var localCodeExpr6 = new CodePropertyReferenceExpression(new CodeArgumentReferenceExpression("entityRef" + entity.GetId().ToString()), "Value");
            var localCode1 = global::Core.CodeGenerator.GenerateExpression(localCodeExpr6);
            // CodeDOM has no lambda node, so entityRefN.Value is rendered to text; id 4 gives "()
            // => entityRef4.Value".
            var localCode2 = "() => " + localCode1;
            var localCodeExpr7 = new CodeObjectCreateExpression(GetTypeReference(generator, entity),
                                                                new CodeSnippetExpression(localCode2));
            var localCodeV1 = new CodePrimitiveExpression(null);
            var localCodeStatemnt1 = new CodeAssignStatement(localCodeExpr6, localCodeExpr5);
            var localCodeStatemnt2 = new CodeMethodReturnStatement(localCodeV1);
            var localCode3 = global::Core.CodeGenerator.GenerateStatement(localCodeStatemnt1);
            var localCode4 = global::Core.CodeGenerator.GenerateStatement(localCodeStatemnt2);
            // The action lambda writes its argument into entityRefN.Value and returns null as its
            // Unit result.
            var localCodeExpr8 = new CodeSnippetExpression(
                "entity => {\n" + localCode3 + localCode4 + " }");
            var localCodeExpr9 = generator.TransactCounterTypeExpression();
            var localCodeType4 = new CodeTypeReferenceExpression(typeof(Microsoft.FSharp.Core.Unit));
            var localCode5 = global::Core.CodeGenerator.GenerateExpression(localCodeExpr9);
            var localCode6 = global::Core.CodeGenerator.GenerateExpression(localCodeType4);
            // Type arguments are spliced into the method name text: MapDelegate<transact counter
            // type, Unit>.
            var localCode7 = "MapDelegate<" + localCode5 + ", " + localCode6 + ">";
            var localCodeExpr10 = new CodeMethodInvokeExpression(
                localCodeVarRef5,
                localCode7,
                new CodeExpression[] { localCodeExpr8, localCodeExpr3 });
            var localCodeExpr11 = new CodeMethodInvokeExpression(
                new CodeArgumentReferenceExpression("run0"),
                "AddAction",
                new CodeExpression[] { localCodeExpr10 });
            var localCodeV2 = new CodePrimitiveExpression(null);
            // The holder is constructed with a null argument, so the lazy counter has a value only
            // after the registered action has run.
            var localCodeExpr12 = new CodeObjectCreateExpression(
                generator.TransactCounterRefType(),
                new CodeExpression[] { localCodeV2 });
            statements.Add(new CodeVariableDeclarationStatement(
                generator.TransactCounterRefType(),
                "entityRef" + entity.GetId().ToString(),
                localCodeExpr12));
            statements.Add(new CodeAssignStatement(
                localCodeVarRef1,
                localCodeExpr7));
            statements.Add(new CodeExpressionStatement(localCodeExpr11));
        }

        static void generateRunStatements(
            CodeStatementCollection statements,
            SimulationCodeTypes generator,
            CodeGenOptions model,
            DataUnit entity)
        {
            var localIndexWithBrackets = entity.GetContext().GetLayer();
            if (localIndexWithBrackets != null)
            {
                var localCodeVarRef1 = new CodeFieldReferenceExpression(
                    new CodeThisReferenceExpression(), GetEntityFieldName(entity));
                // The layer turns this.entityN into its own assignment statements; nothing is
                // emitted for unindexed entities.
                statements.AddRange(localIndexWithBrackets.Assign(generator, localCodeVarRef1));
            }
        }

        /// <summary>
        /// Must build the same text as GetEntityFieldReference, or declarations and references
        /// would name different fields.
        /// </summary>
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
        /// Every entity handled here gets the lazy transact counter type, whatever the entity
        /// argument.
        /// </summary>
        protected static CodeTypeReference GetTypeReference(SimulationCodeTypes generator, DataUnit entity)
        {
            return generator.LazyTransactCounterType();
        }
    }
}
