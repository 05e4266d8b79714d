using System.CodeDom;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
	/// <summary>
	/// Represents a translator of the methods for computation expression 'queue'.
	/// </summary>
	public class QueueCountStatsExpression : CodeGenBase
	{
		/// <summary>
		/// Get the raw expression of the property.
		/// </summary>
		public static CodeExpression Build(
			SimulationCodeTypes context,
			ValueWrapper queueTimeSignalRef)
		{
			// The storage module is the static target of the generated call, so the output reads
			// StorageModule.QueueCountStats(signal.Value).Invoke.Invoke(point).
			CodeTypeReferenceExpression contextRef = context.StorageModuleExpression();
			// The generated code reads the Value property of the referenced signal, so the
			// reference must resolve to an object exposing Value.
			CodeExpression queueTimeSignal = new CodePropertyReferenceExpression(queueTimeSignalRef.Ref(context), "Value");
			// The generated code refers to an argument named point, so it only compiles inside a
			// method that declares that parameter.
			CodeExpression point = new CodeArgumentReferenceExpression("point");
			return
				new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(
							contextRef,
							"QueueCountStats",
							queueTimeSignal),
						"Invoke"),
					"Invoke",
					point);
		}

	}
}
