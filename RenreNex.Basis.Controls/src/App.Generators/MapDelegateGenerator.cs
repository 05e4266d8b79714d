/*
 * Builds a block that adds a named value to a transact's FSharpMap<string, object>. The inner
 * lambda, map => MapModule.Add<string, object>(name, value, map), is passed together with the
 * transact to a transact-module method named MapDelegate<M, M>, where M is the map type's source
 * text. That call becomes the body of an outer lambda (transact, time, point), which is passed to
 * the block module's ArrDelegateTimePoint<T, T>. Unlike the other block generators, this one adds
 * no Combine or Return call.
 */
using System.CodeDom;

namespace App.Generators
{
	/// <summary>
	/// It generates a block that adds the named value to the attribute map of the transact.
	/// </summary>
	public class MapDelegateGenerator : global::Model.CodeGenBase
	{
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression Generate (global::ModelGraph.SimulationCodeTypes compilerInfo, string name, global::CacheMetricExpressions.IRoundOperator pa0)
		{
		    CodeExpression expr1 = compilerInfo.BlockModuleExpression ();
		    CodeExpression expr2 = new CodeTypeReferenceExpression (typeof (Microsoft.FSharp.Collections.FSharpMap<string, object>));
		    CodeExpression expr3 = compilerInfo.TransactTypeExpression ();
		    CodeExpression expr4 = compilerInfo.TransactModuleExpression ();
		
		    CodeTypeReferenceExpression mapModuleExpr = new CodeTypeReferenceExpression (
		        typeof (Microsoft.FSharp.Collections.MapModule));
		
		    CodeExpression mapArg = new CodeArgumentReferenceExpression ("map");
		
		    // The name becomes the string key, and the value comes from Render5 on pa0.
		    CodeExpression p1 = new CodePrimitiveExpression (name);
		    CodeExpression p2 = pa0.Render5 (compilerInfo);
		    // The arguments follow Map.add's order of key, value, map. An existing key has its
		    // value replaced.
		    CodeExpression addMethodExpr1 = new CodeMethodInvokeExpression (
		        mapModuleExpr, "Add<string, object>", p1, p2, mapArg);
		
		    string typeParam1 = global::Core.CodeGenerator.GenerateExpression (expr2);
		    string primitivesType1 = "MapDelegate<" + typeParam1 + ", " + typeParam1 + ">";
		
		    CodeExpression primitivesExpr1 = new CodeSnippetExpression (
		        "map => " + global::Core.CodeGenerator.GenerateExpression (addMethodExpr1));
		
		    CodeExpression transactArg = new CodeArgumentReferenceExpression (
		        "transact");
		
		    // The method is invoked by its generic name as a string, with the inner lambda snippet
		    // and the outer transact argument.
		    CodeExpression methodExpr2 = new CodeMethodInvokeExpression (
		        expr4, primitivesType1, primitivesExpr1, transactArg);
		
		    string typeParam2 = global::Core.CodeGenerator.GenerateExpression (expr3);
		    string primitivesType2 = "ArrDelegateTimePoint<" + typeParam2 + ", " + typeParam2 + ">";
		
		    // "transact" inside the inner call refers to this outer lambda's parameter.
		    CodeExpression primitivesExpr2 = new CodeSnippetExpression (
		        "(transact, time, point) => " + global::Core.CodeGenerator.GenerateExpression (methodExpr2));
		
		    return new CodeMethodInvokeExpression (
		        expr1, primitivesType2, primitivesExpr2);
		}
	}
}
