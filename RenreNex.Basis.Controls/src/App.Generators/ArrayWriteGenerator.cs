/*
 * Builds a call on the block module to ArrCDelegateTimePoint<T, T>, where T is the transact type's
 * source text. Its argument is a lambda (transact, time, point) that writes a value through the
 * ref module and then returns the transact through proc.Combine. The write receives pa1 first and
 * the Value property of the expression rendered from pa0 second.
 */
using System.CodeDom;

namespace App.Generators
{
	/// <summary>
	/// It generates a block that writes a value to the reference and then returns the transact.
	/// </summary>
	public class ArrayWriteGenerator : global::Model.CodeGenBase
	{
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression Generate (global::ModelGraph.SimulationCodeTypes compilerInfo, global::CacheMetricExpressions.IFloorOperator pa0, CodeExpression pa1)
		{
		    CodeExpression expr1 = compilerInfo.BlockModuleExpression ();
		    CodeExpression expr2 = new CodeTypeReferenceExpression (typeof (Microsoft.FSharp.Collections.FSharpMap<string, object>));
		    CodeExpression expr3 = compilerInfo.TransactTypeExpression ();
		    CodeExpression expr4 = compilerInfo.TransactModuleExpression ();
		    CodeExpression expr5 = compilerInfo.ProcTypeExpression ();
		    CodeExpression expr6 = compilerInfo.ProcModuleExpression ();
		
		    CodeExpression arrayIndexExpr = pa0.Render (compilerInfo);
		    // The rendered pa0 expression is not passed as it is; the generated code reads its
		    // Value property.
		    CodeExpression arrayIndexValueExpr = new CodePropertyReferenceExpression (
		        arrayIndexExpr, "Value");
		
		    CodeExpression writeMethodExpr = new CodeMethodInvokeExpression (
		        compilerInfo.RefModuleExpression (), "Write", pa1, arrayIndexValueExpr);
		
		    // The write call is passed through From on the proc type before it reaches Combine,
		    // whereas Return is given to Combine directly.
		    CodeExpression methodExpr = new CodeMethodInvokeExpression (
		        expr5, "From", writeMethodExpr);
		
		    CodeExpression primitivesProc = new CodeFieldReferenceExpression (
		        compilerInfo.ProcWorkflowExpression (),
		        "proc");
		
		    // "transact" must match the lambda parameter named in the snippet below.
		    CodeExpression transactArg = new CodeArgumentReferenceExpression (
		        "transact");
		
		    CodeExpression returnStatement = new CodeMethodInvokeExpression (
		        primitivesProc, "Return", transactArg);
		
		    CodeExpression combinedExpr = new CodeMethodInvokeExpression (
		        primitivesProc, "Combine", methodExpr, returnStatement);
		
		    string typeParam = global::Core.CodeGenerator.GenerateExpression (expr3);
		
		    // Both type arguments are the transact type, written as text because the method is
		    // named by a string.
		    string primitivesType = "ArrCDelegateTimePoint<" + typeParam + ", " + typeParam + ">";
		
		    CodeExpression primitivesExpr = new CodeSnippetExpression (
		        "(transact, time, point) => " + global::Core.CodeGenerator.GenerateExpression (combinedExpr));
		
		    return new CodeMethodInvokeExpression (
		        expr1, primitivesType, primitivesExpr);
		}
	}
}
