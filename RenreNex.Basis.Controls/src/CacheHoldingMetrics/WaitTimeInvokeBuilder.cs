/*
 * Builds a CodeDOM expression that, in generated code, calls WaitTime on the queue module with the
 * operator's rendered Value, then calls Invoke on the result's Invoke property with the argument
 * named point.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
	/// <summary>
	/// Builds the invocation of the WaitTime queue property.
	/// </summary>
	public class WaitTimeInvokeBuilder : CodeGenBase
	{
		/// <summary>
		/// Returns a view for the specified queue network variable.
		/// </summary>
		public static global::System.CodeDom.CodeExpression BuildWaitTimeInvoke (SimulationCodeTypes ctx, ICeilOperator netVar)
		{
			global::System.CodeDom.CodeTypeReferenceExpression thisTypeRef = ctx.QueueModuleExpression ();
			// The operator is rendered through ctx, and its Value property becomes the single
			// argument to WaitTime.
			global::System.CodeDom.CodeExpression idExpr = new global::System.CodeDom.CodePropertyReferenceExpression (netVar.Render (ctx), "Value");
			// Refers to the parameter only by name, so the generated method must declare a
			// parameter called point.
			global::System.CodeDom.CodeExpression point = new global::System.CodeDom.CodeArgumentReferenceExpression ("point");
			// Emits the shape Module.WaitTime(x.Value).Invoke.Invoke(point).
			return
				new global::System.CodeDom.CodeMethodInvokeExpression (
					new global::System.CodeDom.CodePropertyReferenceExpression (
						new global::System.CodeDom.CodeMethodInvokeExpression (
							thisTypeRef,
							"WaitTime",
							new global::System.CodeDom.CodeExpression [] { idExpr }),
						"Invoke"),
					"Invoke",
					new global::System.CodeDom.CodeExpression [] { point });
		}
	}
}
