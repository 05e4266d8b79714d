using System.CodeDom;
using Core;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Represents a translator of the terminating block.
	/// </summary>
	public class TerminateExpression : CodeGenBase
	{
		/// <summary>
		/// Get the raw expression of the block.
		/// </summary>
		public static CodeExpression Build(SimulationCodeTypes context)
		{
			// The transact type is written into the method name as a generic argument, because a
			// code method invocation here carries no separate type arguments.
			CodeTypeReferenceExpression blockModule = context.BlockModuleExpression();
			// CodeFormatter turns the type expression into source text for the generic argument.
			string transactType = global::Core.CodeGenerator.GenerateExpression(context.TransactTypeExpression());
			// For example, with the transact type formatted as T this yields Terminate<T>.
			string methodName = "Terminate<" + transactType + ">";
			return
				new CodeMethodInvokeExpression(
					blockModule,
					methodName);
		}
	}
}
