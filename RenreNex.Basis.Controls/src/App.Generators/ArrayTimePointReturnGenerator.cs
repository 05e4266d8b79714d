/*
 * Builds a call on the block module to ArrCDelegateTimePoint<T, T>, where T is the transact type's
 * source text. Its argument is a lambda (transact, time, point) whose body is proc.Combine of the
 * transact module's Assemble, called with transact.TransactId and the value rendered from pa0,
 * followed by Return of the transact. The lambda is built as source text, because CodeDOM cannot
 * express it.
 */
using System.CodeDom;

namespace App.Generators
{
	/// <summary>
	/// It generates a block that assembles the transacts by their identifier and then returns the transact.
	/// </summary>
	public class ArrayTimePointReturnGenerator : global::Model.CodeGenBase
	{
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression Generate (global::ModelGraph.SimulationCodeTypes compilerInfo, global::CacheMetricExpressions.IRoundOperator pa0)
		{
		    CodeExpression expr1 = compilerInfo.BlockModuleExpression ();
		    CodeExpression expr2 = compilerInfo.TransactTypeExpression ();
		    CodeTypeReferenceExpression expr3 = compilerInfo.TransactModuleExpression ();
		
		    // "transact" must match the lambda parameter in the snippet, since TransactId and
		    // Return both read that argument.
		    CodeExpression transactArg = new CodeArgumentReferenceExpression (
		        "transact");
		
		    CodeExpression transactId = new CodePropertyReferenceExpression (
		        transactArg, "TransactId");
		
		    // Unlike the hold generator, which uses Render5, this uses RenderNegated to render the
		    // second argument to Assemble.
		    CodeExpression p1 = pa0.RenderNegated (compilerInfo);
		    CodeExpression getParameterExpr = new CodeMethodInvokeExpression (
		        expr3, "Assemble", transactId, p1);
		
		    CodeExpression primitivesProc = new CodeFieldReferenceExpression (
		        compilerInfo.ProcWorkflowExpression (),
		        "proc");
		
		    CodeExpression returnStatement = new CodeMethodInvokeExpression (
		        primitivesProc, "Return", transactArg);
		
		    // Combine places Assemble before Return, so the transact is returned after the
		    // assembly step.
		    CodeExpression combinedExpr = new CodeMethodInvokeExpression (
		        primitivesProc, "Combine", getParameterExpr, returnStatement);
		
		    string typeParam = global::Core.CodeGenerator.GenerateExpression (expr2);
		
		    string primitivesType = "ArrCDelegateTimePoint<" + typeParam + ", " + typeParam + ">";
		
		    CodeExpression primitivesExpr = new CodeSnippetExpression (
		        "(transact, time, point) => " + global::Core.CodeGenerator.GenerateExpression (combinedExpr));
		
		    return new CodeMethodInvokeExpression (
		        expr1, primitivesType, primitivesExpr);
		}
	}
}
