/*
 * Builds a CodeDom call for a timeout block. The delay and two operands are rendered into a
 * generic Timeout call on the blocks type. That call is wrapped in a Run call on a transact. The
 * result is emitted as lambda source text passed to a generic arrow method. Generic type arguments
 * are spliced into method names as text, since CodeDom method names are plain strings.
 */
using System.CodeDom;
using Core;
using ModelGraph;
using Microsoft.FSharp.Collections;
using Model;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Represents a translator of the timeout block.
	/// </summary>
	public class TimeoutExpression : CodeGenBase
	{
		/// <summary>
		/// Get the raw expression of the block.
		/// </summary>
		public static CodeExpression Build(
			SimulationCodeTypes context,
			IRoundOperator delay,
			ISubtractOperator first,
			ISubtractOperator second)
		{
			CodeExpression blockModule = context.BlockModuleExpression();
			CodeTypeReferenceExpression blocks = context.BlocksExpression();
			CodeExpression transactType = context.TransactTypeExpression();
			// The Timeout method's generic argument is the F# map type from string to object,
			// rendered to text two lines below.
			CodeTypeReferenceExpression mapType = new CodeTypeReferenceExpression(typeof(FSharpMap<string, object>));
			string transactTypeName = global::Core.CodeGenerator.GenerateExpression(transactType);
			string mapTypeName = global::Core.CodeGenerator.GenerateExpression(mapType);
			string timeoutMethod = "Timeout<" + mapTypeName + ">";
			CodeExpression delayValue = delay.Render5(context);
			CodeExpression firstValue = first.Render(context);
			CodeExpression secondValue = second.Render(context);
			CodeExpression timeout =
				new CodeMethodInvokeExpression(
					blocks,
					timeoutMethod,
					delayValue,
					firstValue,
					secondValue);
			CodeExpression transact = new CodeArgumentReferenceExpression("transact");
			// The Run call is turned into source text so it can become a lambda body; its transact
			// reference binds to the lambda's first parameter of the same name.
			string body = global::Core.CodeGenerator.GenerateExpression(
				new CodeMethodInvokeExpression(
					blockModule,
					"Run",
					transact,
					timeout));
			// Both generic arguments are the transact type, so the arrow takes and yields
			// transacts of one type.
			string arrowMethod = "ArrCDelegateTimePoint<" + transactTypeName + ", " + transactTypeName + ">";
			CodeExpression lambda = new CodeSnippetExpression("(transact, time, point) => " + body);
			return
				new CodeMethodInvokeExpression(
					blockModule,
					arrowMethod,
					lambda);
		}
	}
}
