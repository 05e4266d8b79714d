/*
 * Builds a call on the block module to a method named ArrCDelegateTimePoint<T, T>, where T is the
 * transact type's source text. The call's argument is a lambda (transact, time, point) whose body
 * is proc.Combine over two calls: Hold with the value rendered from pa0, then Return of the
 * transact. The generated block therefore hands back the same transact it received.
 */
using System.CodeDom;

namespace App.Generators
{
	/// <summary>
	/// It generates a block that holds the transact for the specified time and then returns it.
	/// </summary>
	public class ArrayTimePointHoldGenerator : global::Model.CodeGenBase
	{
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression Generate (global::ModelGraph.SimulationCodeTypes compilerInfo, global::CacheMetricExpressions.IRoundOperator pa0)
		{		    
		    CodeExpression expr1 = compilerInfo.BlockModuleExpression ();
		    CodeExpression expr2 = compilerInfo.TransactTypeExpression ();
		
		    CodeExpression p1 = pa0.Render5 (compilerInfo);
		    CodeExpression holdMethod = new CodeMethodInvokeExpression (
		        compilerInfo.ProcModuleExpression (),
		        "Hold", p1);
		
		    CodeExpression primitivesProc = new CodeFieldReferenceExpression (
		        compilerInfo.ProcWorkflowExpression (),
		        "proc");
		
		    // The name "transact" must match the lambda parameter written into the snippet below.
		    CodeExpression transactArg = new CodeArgumentReferenceExpression (
		        "transact");
		
		    CodeExpression returnStatement = new CodeMethodInvokeExpression (
		        primitivesProc, "Return", transactArg);
		
		    CodeExpression combinedExpr = new CodeMethodInvokeExpression (
		        primitivesProc, "Combine",
		        holdMethod, returnStatement);
		
		    // The type is turned into text because the generic method is invoked by a string name;
		    // both type arguments are the transact type.
		    string typeParam = global::Core.CodeGenerator.GenerateExpression (expr2);
		
		    string primitivesType = "ArrCDelegateTimePoint<" + typeParam + ", " + typeParam + ">";
		
		    // The combined call is rendered to source text and placed in a snippet, because
		    // CodeDOM has no lambda node.
		    CodeExpression primitivesExpr = new CodeSnippetExpression (
		        "(transact, time, point) => " + global::Core.CodeGenerator.GenerateExpression (combinedExpr));
		
		    return new CodeMethodInvokeExpression (
		        expr1, primitivesType, primitivesExpr);
		}
	}
}
