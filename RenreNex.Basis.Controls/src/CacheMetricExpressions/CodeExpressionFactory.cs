using System.CodeDom;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Builds the code of the block that unlinks from a link chain the transacts that satisfy a
	/// predicate and sends them to a block.
	/// </summary>
	public class CodeExpressionFactory : CodeGenBase
	{
		public static CodeExpression CreateUnlinkBlockByPredicate(SimulationCodeTypes h, ILogOperator chain, ISubtractOperator block, IRoundOperator predicate)
		{
			string transactType = global::Core.CodeGenerator.GenerateExpression(h.TransactTypeExpression());
			string valueType = global::Core.CodeGenerator.GenerateExpression(new CodeTypeReferenceExpression(typeof(Microsoft.FSharp.Collections.FSharpMap<string, object>)));
			string eventiveType = global::Core.CodeGenerator.GenerateExpression(new CodeTypeReferenceExpression(typeof(Simulation.Qualeto.Eventive<bool>)));
			// The predicate reads the candidate transact and the current point under the names
			// that the code of a transact space uses.
			CodeExpression test = new CodeMethodInvokeExpression(h.EventiveModuleExpression(), "FromDelegateGeneric<bool>",
				new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(predicate.RenderAlt(h))));
			CodeExpression predicateFunc = new CodeMethodInvokeExpression(
				new CodeTypeReferenceExpression(typeof(Microsoft.FSharp.Core.FuncConvert)),
				"FromFunc<" + transactType + ", " + eventiveType + ">",
				new CodeSnippetExpression("(transact) => " + global::Core.CodeGenerator.GenerateExpression(test)));
			CodeExpression chainValue = new CodePropertyReferenceExpression(chain.Render(h), "Value");
			CodeExpression unlink = new CodeMethodInvokeExpression(h.LinkChainModuleExpression(), "UnlinkByPredicateC<" + valueType + ">",
				predicateFunc, block.Render(h), chainValue);
			CodeExpression proc = new CodeFieldReferenceExpression(h.ProcWorkflowExpression(), "proc");
			CodeExpression body = new CodeMethodInvokeExpression(proc, "Combine",
				new CodeMethodInvokeExpression(h.ProcTypeExpression(), "From", unlink),
				new CodeMethodInvokeExpression(proc, "Return", new CodeArgumentReferenceExpression("transact")));
			return new CodeMethodInvokeExpression(h.BlockModuleExpression(), "ArrCDelegateTimePoint<" + transactType + ", " + transactType + ">",
				new CodeSnippetExpression("(transact, time, point) => " + global::Core.CodeGenerator.GenerateExpression(body)));
		}
	}
}
