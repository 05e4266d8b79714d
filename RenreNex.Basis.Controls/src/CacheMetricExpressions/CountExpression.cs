using System.CodeDom;
using App.Expressions;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Represents a translator of the transact counter.
	/// </summary>
	public class CountExpression : CodeGenBase
	{
		/// <summary>
		/// Get the raw expression of the property.
		/// </summary>
		public static CodeExpression Build(
			SimulationCodeTypes context,
			CodeExpressionRef counterRef)
		{
			// Generates TransactCounterModule.Count(counter.Value).Invoke.Invoke(point), so it
			// follows the same pattern as the queue statistics but targets the counter module.
			CodeTypeReferenceExpression contextRef = context.TransactCounterModuleExpression();
			CodeExpression counter = new CodePropertyReferenceExpression(counterRef.Ref(context), "Value");
			// The enclosing generated method must declare a parameter named point.
			CodeExpression point = new CodeArgumentReferenceExpression("point");
			return
				new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(
							contextRef,
							"Count",
							counter),
						"Invoke"),
					"Invoke",
					point);
		}
	}
}
