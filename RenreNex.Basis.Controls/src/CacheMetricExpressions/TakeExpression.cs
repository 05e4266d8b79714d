using System.CodeDom;
using App.Expressions;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Represents a translator of taking the first items of a stream.
	/// </summary>
	public class TakeExpression : CodeGenBase
	{
		/// <summary>
		/// Get the raw expression of the stream.
		/// </summary>
		public static CodeExpression Build(
			SimulationCodeTypes context,
			CodeStreamBase stream,
			IRoundOperator count)
		{
			// Take is generated as a static call on the stream module.
			CodeTypeReferenceExpression streamModule = context.StreamModuleExpression();
			CodeExpression source = stream.GetInitExpression(context);
			// The count is rendered through RenderNegated, and that rendered value is passed as
			// the item count.
			CodeExpression countValue = count.RenderNegated(context);
			// The argument order is count first, then the source stream.
			return
				new CodeMethodInvokeExpression(
					streamModule,
					"Take",
					countValue,
					source);
		}
	}
}
