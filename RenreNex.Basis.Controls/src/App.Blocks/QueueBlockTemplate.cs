using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace App.Blocks
{
	/// <summary>
	/// Builds the code of the Block.queue block: each transact that enters is enqueued in the queue
	/// with the specified increment and passes on unchanged.
	/// </summary>
	public class QueueBlockTemplate : CodeGenBase
	{
		/// <summary>
		/// Return the expression of the block.
		/// </summary>
		public static CodeExpression Create (SimulationCodeTypes types, ICeilOperator queue, IRoundOperator increment)
		{
			CodeExpression blockModule = types.BlockModuleExpression ();
			CodeExpression transactType = types.TransactTypeExpression ();
			CodeExpression queueModule = types.QueueModuleExpression ();

			// The lambda below declares its parameter as transact, so the reference must keep that
			// name.
			CodeExpression transact = new CodeArgumentReferenceExpression ("transact");
			CodeExpression id = new CodePropertyReferenceExpression (transact, "TransactId");
			CodeExpression value = new CodePropertyReferenceExpression (queue.Render (types), "Value");
			CodeExpression enqueue = new CodeMethodInvokeExpression (queueModule, "Enqueue", id, increment.RenderNegated (types), value);
			CodeExpression proc = new CodeFieldReferenceExpression (types.ProcWorkflowExpression (), "proc");
			CodeExpression from = new CodeMethodInvokeExpression (types.ProcTypeExpression (), "From", enqueue);
			CodeExpression result = new CodeMethodInvokeExpression (proc, "Combine", from, new CodeMethodInvokeExpression (proc, "Return", transact));
			string type = global::Core.CodeGenerator.GenerateExpression (transactType);

			return new CodeMethodInvokeExpression (blockModule, "ArrCDelegateTimePoint<" + type + ", " + type + ">",
				new CodeSnippetExpression ("(transact, time, point) => " + global::Core.CodeGenerator.GenerateExpression (result)));
		}
	}
}
