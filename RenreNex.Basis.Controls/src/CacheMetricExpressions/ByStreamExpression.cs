using System.CodeDom;
using App.Expressions;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Represents a translator of the generator block built by a stream.
	/// </summary>
	public class ByStreamExpression : CodeGenBase
	{
		/// <summary>
		/// Get the raw expression of the generator block.
		/// </summary>
		public static CodeExpression Build(
			SimulationCodeTypes context,
			CodeStreamBase stream)
		{
			// The generator block is built directly from the referenced stream, with no other
			// arguments.
			return
				new CodeMethodInvokeExpression(
					context.GeneratorBlockModuleExpression(),
					"ByStream0",
					stream.GetInitExpression(context));
		}
	}
}
