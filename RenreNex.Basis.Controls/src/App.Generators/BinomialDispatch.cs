/*
 * Serves binomial random values through IndexedFieldGenerator. Most entry points wrap the unit and
 * two argument expressions in a new BinomialGeneratorSource and pass it on. The two reference
 * getters, AddUnsupportedStatement and AddFieldUpdate, forward without building a source. The
 * nested source supplies three things: a BinomialGenerator field type, the initial value new
 * BinomialGenerator(run0), and the draw expression this.gen<id>.Next(p, n), indexed by the unit's
 * layer when it has one.
 */
using System;
using System.CodeDom;

namespace App.Generators
{
	/// <summary>
	/// It generates fields and expressions for the values drawn from binomial random generators.
	/// </summary>
	public class BinomialDispatch : global::Model.CodeGenBase
	{
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression GetPrimaryValueExpression (global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.DataUnit intType, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg)
		{
		    // Each call builds a new source from the same inputs, and the source only stores them.
		    return IndexedFieldGenerator.GetPrimaryValueExpression (compilerInfo, intType, new BinomialGeneratorSource (intType, myarg2, initArg));
		}
		
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression GetSecondaryValueExpression (global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.DataUnit intType, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg)
		{
		    return IndexedFieldGenerator.GetSecondaryValueExpression (compilerInfo, intType, new BinomialGeneratorSource (intType, myarg2, initArg));
		}
		
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression GetTertiaryValueExpression (global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.DataUnit intType, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg)
		{
		    return IndexedFieldGenerator.GetTertiaryValueExpression (compilerInfo, intType, new BinomialGeneratorSource (intType, myarg2, initArg));
		}
		
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression GetIndexlessFieldReference (global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.DataUnit param0)
		{
		    // The reference getters need no source, so they forward just the unit.
		    return IndexedFieldGenerator.GetIndexlessFieldReference (compilerInfo, param0);
		}
		
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression GetIndexedFieldReference (global::ModelGraph.SimulationCodeTypes compilerInfo, CodeExpression[] indices, global::ModelGraph.DataUnit param0)
		{
		    return IndexedFieldGenerator.GetIndexedFieldReference (compilerInfo, indices, param0);
		}
		
		/// <summary>
		/// Create a generator field definition.
		/// </summary>
		public static void AddGeneratedField (CodeTypeMemberCollection code, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg)
		{
		    IndexedFieldGenerator.AddGeneratedField (code, compilerInfo, binding, type, new BinomialGeneratorSource (type, myarg2, initArg));
		}
		
		/// <summary>
		/// Create a generator field assignment.
		/// </summary>
		public static void AddFieldAssignment (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg)
		{
		    IndexedFieldGenerator.AddFieldAssignment (statements, compilerInfo, binding, type, new BinomialGeneratorSource (type, myarg2, initArg));
		}
		
		/// <summary>
		/// Create a generator field assignment.
		/// </summary>
		public static void AddFieldAssignmentAtZero (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, int indicesCount, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg)
		{
		    IndexedFieldGenerator.AddFieldAssignmentAtZero (statements, compilerInfo, binding, indicesCount, type, new BinomialGeneratorSource (type, myarg2, initArg));
		}
		
		/// <summary>
		/// Create an initializer for the generator field.
		/// </summary>
		public static void AddUnsupportedStatement (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg)
		{
		    // myarg2 and initArg are not passed on here or in AddFieldUpdate.
		    IndexedFieldGenerator.AddUnsupportedStatement (statements, compilerInfo, binding, type);
		}
		
		/// <summary>
		/// Create an update for the generator field.
		/// </summary>
		public static void AddFieldUpdate (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg)
		{
		    IndexedFieldGenerator.AddFieldUpdate (statements, compilerInfo, binding, type);
		}
		
		/// <summary>
		/// It defines a field that holds the binomial generator.
		/// </summary>
		public class BinomialGeneratorSource : IndexedFieldGenerator.IndexedFieldSource
		{
		    /// <summary>
		    /// Gives the layer used for indexing and the id used in the field name.
		    /// </summary>
		    private global::ModelGraph.DataUnit unit;
		    /// <summary>
		    /// Rendered as the first argument to Next.
		    /// </summary>
		    private global::CodeDomAdapters.Expression arg;
		    /// <summary>
		    /// Rendered as the second argument to Next: as a literal when it is a constant,
		    /// otherwise as a rounded runtime value.
		    /// </summary>
		    private global::CodeDomAdapters.Expression countArg;

		    /// <summary>
		    /// Initializes a new instance of the class.
		    /// </summary>
		    public BinomialGeneratorSource (global::ModelGraph.DataUnit intType, global::CodeDomAdapters.Expression myarg, global::CodeDomAdapters.Expression initArg)
		    {
		        unit = intType;
		        arg = myarg;
		        countArg = initArg;
		    }

		    /// <summary>
		    /// Get the generator type.
		    /// </summary>
		    public override CodeTypeReference GetDeclaredType ()
		    {
		        // This is the type of the generator field; the drawn value comes from BuildValue.
		        return new CodeTypeReference (typeof (RenreNex.Lang.Simulations.Generators.BinomialGenerator));
		    }

		    /// <summary>
		    /// Get an expression that creates the generator.
		    /// </summary>
		    public override CodeExpression GetInitialValue ()
		    {
		        // The generated code must have a parameter named run0 in scope where this initial
		        // value is emitted.
		        CodeExpression arg1 = new CodeArgumentReferenceExpression (
		            "run0");

		        return new CodeObjectCreateExpression (
		            typeof (RenreNex.Lang.Simulations.Generators.BinomialGenerator), arg1);
		    }

		    /// <summary>
		    /// Get an expression that draws the next value from the generator.
		    /// </summary>
		    public override CodeExpression BuildValue (global::ModelGraph.SimulationCodeTypes compilerInfo)
		    {
		        global::ModelGraph.IExpressionNode rankIndex = unit.GetContext ().GetLayer ();
		        CodeExpression[] indices = rankIndex != null ? rankIndex.Parameters () : null;

		        CodeExpression thisExpr = new CodeThisReferenceExpression ();
		        // The field name is "gen" followed by the unit id, so id 7 gives this.gen7.
		        CodeExpression monoidField = new CodeFieldReferenceExpression (
		            thisExpr, "gen" + unit.GetId ());

		        if (rankIndex != null)
		        {
		            // With a layer, the field is indexed by the layer's parameters; the arguments
		            // below use the same indices.
		            monoidField = rankIndex.RenderWithArgs (compilerInfo, indices, monoidField);
		        }
		
		        CodeExpression itemReadMethodExpr;
		        // A constant count is known at generation time, so it is emitted as an int literal
		        // and no rounding call appears in the generated code.
		        if (countArg is global::App.FunctionTerms.ConstantReturn || countArg is global::ComputeNodes.DoubleValueTerm)
		        {
		            // A double count is rounded with Math.Round, which uses banker's rounding by
		            // default: 2.5 gives 2 and 3.5 gives 4.
		            int initIntValue = (countArg is global::App.FunctionTerms.ConstantReturn) ?
		                (countArg as global::App.FunctionTerms.ConstantReturn).Value  :
		                (int) Math.Round ((countArg as global::ComputeNodes.DoubleValueTerm).GetValue ());
		
		            // The cast to IRoundOperator throws InvalidCastException if the created
		            // expression is of another type.
		            CodeExpression argExpr1 = rankIndex != null ?
		                ((global::CacheMetricExpressions.IRoundOperator) arg.CreateIndexedExpression (compilerInfo, indices)).Render5 (compilerInfo) :
		                ((global::CacheMetricExpressions.IRoundOperator) arg.CreateExpression (compilerInfo)).Render5 (compilerInfo);
		
		            CodeExpression argExpr2 = new CodePrimitiveExpression (initIntValue);
		
		            itemReadMethodExpr = new CodeMethodInvokeExpression (
		                monoidField, "Next",
		                argExpr1, argExpr2);
		        }
		        else
		        {
		            // Here the count is known only at run time, so the generated code does the
		            // rounding itself.
		            CodeExpression argExpr1 = rankIndex != null ?
		                ((global::CacheMetricExpressions.IRoundOperator) arg.CreateIndexedExpression (compilerInfo, indices)).Render5 (compilerInfo) :
		                ((global::CacheMetricExpressions.IRoundOperator) arg.CreateExpression (compilerInfo)).Render5 (compilerInfo);
		
		            CodeExpression arg1DoubleExpr = rankIndex != null ?
		                ((global::CacheMetricExpressions.IRoundOperator) countArg.CreateIndexedExpression (compilerInfo, indices)).Render5 (compilerInfo) :
		                ((global::CacheMetricExpressions.IRoundOperator) countArg.CreateExpression (compilerInfo)).Render5 (compilerInfo);
		
		            CodeExpression arg2DoubleTypeExpr = new CodeTypeReferenceExpression (
		                typeof (Math));
		
		            CodeExpression arg2DoubleExpr = new CodeMethodInvokeExpression (
		                arg2DoubleTypeExpr, "Round", arg1DoubleExpr);
		
		            // The generated source is (int)Math.Round(count), which mirrors the rounding
		            // done at generation time in the constant branch.
		            CodeExpression argExpr2 = new CodeCastExpression (
		                typeof (int), arg2DoubleExpr);
		
		            itemReadMethodExpr = new CodeMethodInvokeExpression (
		                monoidField, "Next",
		                argExpr1, argExpr2);
		        }
		
		        // The same Next(arg, count) shape is produced in both branches; they differ only
		        // in how count is emitted.
		        return itemReadMethodExpr;
		    }
		}
	}
}
