using System.CodeDom;

using ModelGraph;

namespace App.CodeGeneration
{
	/// <summary>
	/// The code form of a random distribution's term, which also renders the reading of its
	/// generator field for the generators that seed a unit from its init unit.
	/// </summary>
	public interface DistributionBindingBase : global::Core.ICodeGenerator
	{
		CodeExpression CreateGenValue(SimulationCodeTypes types);

		/// <summary>
		/// The reading of the term's value, for the generators that keep a value field beside the
		/// generator field.
		/// </summary>
		CodeExpression CreateVarValue(SimulationCodeTypes types) => ((global::CacheMetricExpressions.IRoundOperator)this).Render5(types);
	}
}
