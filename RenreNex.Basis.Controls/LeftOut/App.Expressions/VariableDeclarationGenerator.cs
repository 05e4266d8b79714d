/*
 * Emits CodeDOM for a declared variable: a field, plus statements that set it to one of two values
 * depending on a condition. AddField declares the field, and AddInitialization, AddAssignment and
 * AddReset all end in AddConditionalAssignment, which builds an if/else that assigns this.<field>.
 * When the variable has a layer node, the field type comes from that layer, the target is indexed
 * by the layer's parameters, and the if/else is placed inside the statement block the layer
 * produces. AddUpdate emits statements only for variables that have a layer.
 */
using System.CodeDom;

namespace App.Expressions
{
	/// <summary>
	/// It generates fields and conditional assignments for declared variables.
	/// </summary>
	public class VariableDeclarationGenerator : global::CacheHoldingMetrics.CodeDomBuilder
	{
		/// <summary>
		/// Create a field definition.
		/// </summary>
		public static void AddField (CodeTypeMemberCollection code, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type)
		{
		    // GetLayer yields null for a variable without a layer, and every method here takes the
		    // plain, unindexed path in that case.
		    global::ModelGraph.IExpressionNode rankIndex = type.GetContext ().GetLayer ();
		    CodeTypeReference monoidType = compilerInfo.MapTypeArgument (
		        GetTypeReference (type));
		
		    if (rankIndex != null)
		    {
		        // With a layer, the mapped element type is handed to the layer node, and the type
		        // it returns becomes the declared field type.
		        monoidType = rankIndex.ResolveType (monoidType);
		    }
		
		    // The name from GetFieldName is also used by AddConditionalAssignment and
		    // AddArrayUpdate to build this.<name>, so all three refer to this field.
		    CodeMemberField monoidField = new CodeMemberField (
		        monoidType, GetFieldName (type));
		
		    code.Add (monoidField);
		}
		
		/// <summary>
		/// Create the initialization of the field.
		/// </summary>
		public static void AddInitialization (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression initArg1, global::CodeDomAdapters.Expression initArg2, global::CodeDomAdapters.Expression initArg3)
		{
		    global::ModelGraph.IExpressionNode rankIndex = type.GetContext ().GetLayer ();
		
		    if (rankIndex != null)
		    {
		        // Declare gets the field reference and the same mapped element type that AddField
		        // passes to the layer, so the declaration matches the declared field.
		        global::ModelGraph.StatementBlock arrInitializer = rankIndex.Declare (
		            compilerInfo, GetFieldReference (type), compilerInfo.MapTypeArgument (GetTypeReference (type)));
		
		        // The conditional goes into the block's inner statements; true makes it use
		        // CreateAssignment instead of CreateAssignmentValue.
		        AddConditionalAssignment (arrInitializer.GetInnerStatements (), compilerInfo, binding, type,
		           initArg1, initArg2, initArg3, true);
		
		        // The block's statements are added only after the conditional has been placed in
		        // its inner statements.
		        statements.AddRange (arrInitializer.Statements ());
		    }
		    else
		    {
		        AddConditionalAssignment (statements, compilerInfo, binding, type,
		           initArg1, initArg2, initArg3, true);
		    }
		}
		
		/// <summary>
		/// Create the assignment of the field.
		/// </summary>
		public static void AddAssignment (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, int indicesCount, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression initArg1, global::CodeDomAdapters.Expression initArg2, global::CodeDomAdapters.Expression initArg3)
		{
		    // When indices are already in scope (indicesCount not 0) and the style satisfies
		    // IsOption5, nothing is emitted. AddReset passes 0, so this early return never applies
		    // to it.
		    if (indicesCount != 0 && type.GetStyle ().IsOption5 ())
		    {
		        return;
		    }
		
		    global::ModelGraph.IExpressionNode rankIndex = type.GetContext ().GetLayer ();
		
		    if (rankIndex != null)
		    {
		        // Unlike AddInitialization, the block comes from DeclareAll, which gets neither a
		        // field reference nor a type.
		        global::ModelGraph.StatementBlock arrInitializer = rankIndex.DeclareAll (compilerInfo);
		
		        AddConditionalAssignment (arrInitializer.GetInnerStatements (), compilerInfo, binding, type,
		           initArg1, initArg2, initArg3, false);
		
		        statements.AddRange (arrInitializer.Statements ());
		    }
		    else
		    {
		        AddConditionalAssignment (statements, compilerInfo, binding, type,
		           initArg1, initArg2, initArg3, false);
		    }
		}
		
		/// <summary>
		/// Create the assignment of the field without indices.
		/// </summary>
		public static void AddReset (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression initArg1, global::CodeDomAdapters.Expression initArg2, global::CodeDomAdapters.Expression initArg3)
		{
		    AddAssignment (statements, compilerInfo, binding, 0, type, initArg1, initArg2, initArg3);
		}
		
		/// <summary>
		/// Create the update of the field.
		/// </summary>
		public static void AddUpdate (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression initArg1, global::CodeDomAdapters.Expression initArg2, global::CodeDomAdapters.Expression initArg3)
		{
		    // AddArrayUpdate adds nothing for a variable without a layer.
		    AddArrayUpdate (statements, compilerInfo, binding, type, initArg1, initArg2, initArg3);
		}
		
		/// <summary>
		/// Builds "if (c) target = v2; else target = v3;". c comes from initArg1, v2 from initArg2
		/// and v3 from initArg3. The casts to IExpressionWriter throw InvalidCastException for any
		/// argument of another type.
		/// </summary>
		private static void AddConditionalAssignment (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression initArg1, global::CodeDomAdapters.Expression initArg2, global::CodeDomAdapters.Expression initArg3, bool isInitializer)
		{
		    global::ModelGraph.IExpressionNode rankIndex = type.GetContext ().GetLayer ();
		    // The same index array is used for the target and for all three subexpressions, so
		    // each refers to the same element.
		    CodeExpression[] indices = rankIndex != null ? rankIndex.Parameters () : null;

		    CodeExpression monoidField = new CodeFieldReferenceExpression (
		        new CodeThisReferenceExpression (), GetFieldName (type));
		
		    if (rankIndex != null)
		    {
		        monoidField = rankIndex.RenderWithArgs (compilerInfo, indices, monoidField);
		    }
		
		    // The style options are passed only to the two value expressions, not to the
		    // condition.
		    global::ModelGraph.TypeMask semantics = type.GetStyle ().Options ();
		
		    CodeExpression _1 = rankIndex != null ?
		        CreateCondition (compilerInfo, indices, (global::Core.IExpressionWriter) initArg1) :
		        CreateCondition (compilerInfo, (global::Core.IExpressionWriter) initArg1);
		
		    CodeExpression _2 = rankIndex != null ?
		        CreateValue (compilerInfo, indices, (global::Core.IExpressionWriter) initArg2, semantics) :
		        CreateValue (compilerInfo, (global::Core.IExpressionWriter) initArg2, semantics);
		
		    CodeExpression _3 = rankIndex != null ?
		        CreateValue (compilerInfo, indices, (global::Core.IExpressionWriter) initArg3, semantics) :
		        CreateValue (compilerInfo, (global::Core.IExpressionWriter) initArg3, semantics);
		
		    // isInitializer is true from AddInitialization and false from AddAssignment and
		    // AddReset.
		    if (isInitializer)
		    {
		        statements.Add (new CodeConditionStatement (_1,
		            new CodeStatement[] { compilerInfo.CreateAssignment (monoidField, _2) },
		            new CodeStatement[] { compilerInfo.CreateAssignment (monoidField, _3) }));
		    }
		    else
		    {
		        statements.Add (new CodeConditionStatement (_1,
		            new CodeStatement[] { compilerInfo.CreateAssignmentValue (monoidField, _2) },
		            new CodeStatement[] { compilerInfo.CreateAssignmentValue (monoidField, _3) }));
		    }
		}
		
		private static void AddArrayUpdate (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression initArg1, global::CodeDomAdapters.Expression initArg2, global::CodeDomAdapters.Expression initArg3)
		{
		    global::ModelGraph.IExpressionNode rankIndex = type.GetContext ().GetLayer ();

		    if (rankIndex != null)
		    {
		        CodeExpression monoidField = new CodeFieldReferenceExpression (
		            new CodeThisReferenceExpression (), GetFieldName (type));
		
		        // Assign gets the unindexed field reference; any indexing is left to the layer
		        // node.
		        statements.AddRange (rankIndex.Assign (compilerInfo, monoidField));
		    }
		}
	}
}
