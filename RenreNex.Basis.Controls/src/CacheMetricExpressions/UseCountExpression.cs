using System.CodeDom;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Represents a translator of the methods for computation expression 'queue'.
	/// </summary>
	public class UseCountExpression : CodeGenBase
	{
		/// <summary>
		/// Get the raw expression of the property.
		/// </summary>
		public static CodeExpression Build(
			SimulationCodeTypes context,
			ValueWrapper queueTimeSignalRef)
		{
			// Generates StorageModule.UseCount(signal.Value).Invoke.Invoke(point); the two Invoke
			// steps first unwrap a property and then apply it to the point.
			CodeTypeReferenceExpression contextRef = context.StorageModuleExpression();
			CodeExpression queueTimeSignal = new CodePropertyReferenceExpression(queueTimeSignalRef.Ref(context), "Value");
			// The enclosing generated method must declare a parameter named point.
			CodeExpression point = new CodeArgumentReferenceExpression("point");
			return
				new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(
							contextRef,
							"UseCount",
							queueTimeSignal),
						"Invoke"),
					"Invoke",
					point);
		}

	}
}
