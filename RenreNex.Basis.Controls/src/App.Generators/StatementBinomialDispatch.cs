using System;
using System.CodeDom;

namespace App.Generators
{
	/// <summary>
	/// It generates variable and generator fields for the values drawn from binomial random generators.
	/// </summary>
	public class StatementBinomialDispatch : global::Model.CodeGenBase
	{
		/// <summary>
		/// Get a reference to the variable.
		/// </summary>
		public static CodeExpression GetVarReference (global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.DataUnit param0)
		{
		    return VariableFieldGenerator.GetVarReference (compilerInfo, param0);
		}
		
		/// <summary>
		/// Get a reference to the variable by the specified indices.
		/// </summary>
		public static CodeExpression GetIndexedVarReference (global::ModelGraph.SimulationCodeTypes compilerInfo, CodeExpression[] indices, global::ModelGraph.DataUnit param0)
		{
		    return VariableFieldGenerator.GetIndexedVarReference (compilerInfo, indices, param0);
		}
		
		/// <summary>
		/// Get a wrapped reference to the variable.
		/// </summary>
		public static CodeExpression GetWrappedVarReference (global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.DataUnit param0)
		{
		    return VariableFieldGenerator.GetWrappedVarReference (compilerInfo, param0);
		}
		
		/// <summary>
		/// Get a wrapped reference to the variable by the specified indices.
		/// </summary>
		public static CodeExpression GetWrappedIndexedVarReference (global::ModelGraph.SimulationCodeTypes compilerInfo, CodeExpression[] indices, global::ModelGraph.DataUnit param0)
		{
		    return VariableFieldGenerator.GetWrappedIndexedVarReference (compilerInfo, indices, param0);
		}
		
		/// <summary>
		/// Get a scaled reference to the variable.
		/// </summary>
		public static CodeExpression GetScaledVarReference (global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.DataUnit param0)
		{
		    return VariableFieldGenerator.GetScaledVarReference (compilerInfo, param0);
		}
		
		/// <summary>
		/// Get a scaled reference to the variable by the specified indices.
		/// </summary>
		public static CodeExpression GetScaledIndexedVarReference (global::ModelGraph.SimulationCodeTypes compilerInfo, CodeExpression[] indices, global::ModelGraph.DataUnit param0)
		{
		    return VariableFieldGenerator.GetScaledIndexedVarReference (compilerInfo, indices, param0);
		}
		
		/// <summary>
		/// Get a reference to the generator.
		/// </summary>
		public static CodeExpression GetGenReference (global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.DataUnit param0)
		{
		    return VariableFieldGenerator.GetGenReference (compilerInfo, param0);
		}
		
		/// <summary>
		/// Get a reference to the generator by the specified indices.
		/// </summary>
		public static CodeExpression GetIndexedGenReference (global::ModelGraph.SimulationCodeTypes compilerInfo, CodeExpression[] indices, global::ModelGraph.DataUnit param0)
		{
		    return VariableFieldGenerator.GetIndexedGenReference (compilerInfo, indices, param0);
		}
		
		/// <summary>
		/// Create the variable and generator field definitions.
		/// </summary>
		public static void AddVarAndGenFields (CodeTypeMemberCollection code, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg, global::CodeDomAdapters.Expression extraArg)
		{
		    // Each call builds a fresh statement source from the unit and the three argument
		    // expressions.
		    VariableFieldGenerator.AddVarAndGenFields (code, compilerInfo, binding, type, new BinomialStatementSource (type, myarg2, initArg, extraArg));
		}
		
		/// <summary>
		/// Create the variable and generator assignments.
		/// </summary>
		public static void AddVarAndGenAssignments (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg, global::CodeDomAdapters.Expression extraArg)
		{
		    VariableFieldGenerator.AddVarAndGenAssignments (statements, compilerInfo, binding, type, new BinomialStatementSource (type, myarg2, initArg, extraArg));
		}
		
		/// <summary>
		/// Create the variable and generator assignments.
		/// </summary>
		public static void AddVarAndGenAssignmentsAtZero (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, int indicesCount, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg, global::CodeDomAdapters.Expression extraArg)
		{
		    VariableFieldGenerator.AddVarAndGenAssignmentsAtZero (statements, compilerInfo, binding, indicesCount, type, new BinomialStatementSource (type, myarg2, initArg, extraArg));
		}
		
		/// <summary>
		/// Create an initializer for the variable.
		/// </summary>
		public static void AddUnsupportedVarStatement (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg, global::CodeDomAdapters.Expression extraArg)
		{
		    // The argument expressions are accepted for a uniform signature but only the unit is
		    // passed on.
		    VariableFieldGenerator.AddUnsupportedVarStatement (statements, compilerInfo, binding, type);
		}
		
		/// <summary>
		/// Create an update for the variable.
		/// </summary>
		public static void AddVarUpdate (CodeStatementCollection statements, global::ModelGraph.SimulationCodeTypes compilerInfo, global::ModelGraph.CodeGenOptions binding, global::ModelGraph.DataUnit type, global::CodeDomAdapters.Expression myarg2, global::CodeDomAdapters.Expression initArg, global::CodeDomAdapters.Expression extraArg)
		{
		    // The update likewise passes on only the unit.
		    VariableFieldGenerator.AddVarUpdate (statements, compilerInfo, binding, type);
		}
		
		/// <summary>
		/// It defines a variable that is computed by the binomial generator.
		/// </summary>
		public class BinomialStatementSource : VariableFieldGenerator.VariableFieldSource
		{
		    private global::ModelGraph.DataUnit unit;
		    private global::CodeDomAdapters.Expression arg;
		    private global::CodeDomAdapters.Expression countArg;
		    /// <summary>
		    /// The extra argument is stored but not read by any member shown here.
		    /// </summary>
		    private global::CodeDomAdapters.Expression extraArg;

		    /// <summary>
		    /// Initializes a new instance of the class.
		    /// </summary>
		    public BinomialStatementSource (global::ModelGraph.DataUnit intType, global::CodeDomAdapters.Expression myarg, global::CodeDomAdapters.Expression initArg, global::CodeDomAdapters.Expression otherArg)
		    {
		        unit = intType;
		        arg = myarg;
		        countArg = initArg;
		        extraArg = otherArg;
		    }

		    /// <summary>
		    /// Get the generator type.
		    /// </summary>
		    public override CodeTypeReference GetVarDeclaredType ()
		    {
		        return new CodeTypeReference (typeof (RenreNex.Lang.Simulations.Generators.BinomialGenerator));
		    }

		    /// <summary>
		    /// Get an expression that creates the generator.
		    /// </summary>
		    public override CodeExpression GetVarInitialValue ()
		    {
		        // The generated creation refers to an argument named "run0", which the enclosing
		        // generated method must declare.
		        CodeExpression arg1 = new CodeArgumentReferenceExpression (
		            "run0");

		        return new CodeObjectCreateExpression (
		            typeof (RenreNex.Lang.Simulations.Generators.BinomialGenerator), arg1);
		    }

		    /// <summary>
		    /// Get an expression that draws the next value from the generator.
		    /// </summary>
		    public override CodeExpression BuildVarValue (global::ModelGraph.SimulationCodeTypes compilerInfo)
		    {
		        // A non-null index node marks the unit as an array; its parameters index every
		        // per-element expression below.
		        global::ModelGraph.IExpressionNode rankIndex = unit.GetContext ().GetLayer ();
		        CodeExpression[] indices = rankIndex != null ? rankIndex.Parameters () : null;

		        // The field name "gen" plus the unit id must match the declared generator field.
		        CodeExpression genField = new CodeFieldReferenceExpression (
		            new CodeThisReferenceExpression (), "gen" + unit.GetId ());

		        if (rankIndex != null)
		        {
		            // For arrays each element uses its own generator, reached through the current
		            // indices.
		            genField = rankIndex.RenderWithArgs (compilerInfo, indices, genField);
		        }

		        // The first argument is cast to the rounding operator interface, and another kind
		        // of argument throws here.
		        CodeExpression probabilityExpr = rankIndex != null ?
		            ((global::CacheMetricExpressions.IRoundOperator) arg.CreateIndexedExpression (compilerInfo, indices)).Render5 (compilerInfo) :
		            ((global::CacheMetricExpressions.IRoundOperator) arg.CreateExpression (compilerInfo)).Render5 (compilerInfo);

		        CodeExpression countExpr;
		        // A constant count becomes an int literal at generation time; otherwise rounding
		        // is emitted into the generated code.
		        if (countArg is global::App.FunctionTerms.ConstantReturn || countArg is global::ComputeNodes.DoubleValueTerm)
		        {
		            // Math.Round rounds halves to even, so a constant of 2.5 gives 2 and 3.5 gives
		            // 4.
		            int countValue = (countArg is global::App.FunctionTerms.ConstantReturn) ?
		                (countArg as global::App.FunctionTerms.ConstantReturn).Value  :
		                (int) Math.Round ((countArg as global::ComputeNodes.DoubleValueTerm).GetValue ());

		            countExpr = new CodePrimitiveExpression (countValue);
		        }
		        else
		        {
		            CodeExpression countDoubleExpr = rankIndex != null ?
		                ((global::CacheMetricExpressions.IRoundOperator) countArg.CreateIndexedExpression (compilerInfo, indices)).Render5 (compilerInfo) :
		                ((global::CacheMetricExpressions.IRoundOperator) countArg.CreateExpression (compilerInfo)).Render5 (compilerInfo);

		            // The generated code rounds first and then casts to int, so 4.6 becomes 5.
		            countExpr = new CodeCastExpression (
		                typeof (int),
		                new CodeMethodInvokeExpression (
		                    new CodeTypeReferenceExpression (typeof (Math)), "Round", countDoubleExpr));
		        }

		        return new CodeMethodInvokeExpression (
		            genField, "Next",
		            probabilityExpr, countExpr);
		    }
		}
	}
}
