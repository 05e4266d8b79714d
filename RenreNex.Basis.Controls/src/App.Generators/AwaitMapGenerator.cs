using System.CodeDom;

namespace App.Generators
{
	/// <summary>
	/// It generates an AwaitMap block, or an AwaitMapAssign block when a name is specified.
	/// </summary>
	public class AwaitMapGenerator : global::Model.CodeGenBase
	{
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression Generate (global::ModelGraph.SimulationCodeTypes compilerInfo, global::CacheMetricExpressions.ExpressionBase pa0, string pa1)
		{
		    CodeExpression expr1 = compilerInfo.BlockExtraModuleExpression ();
		    CodeExpression methodExpr = pa0.Render (compilerInfo);
		
		    // A null name selects the plain AwaitMap; any other value, even an empty string,
		    // selects AwaitMapAssign with that name as its first argument.
		    if (pa1 != null)
		    {
		        CodeExpression argExpr = new CodePrimitiveExpression (pa1);
		
		        return new CodeMethodInvokeExpression (
		            expr1, "AwaitMapAssign", argExpr, methodExpr);
		    }
		    else
		    {
		        return new CodeMethodInvokeExpression (
		            expr1, "AwaitMap", methodExpr);
		    }
		}
	}
}
