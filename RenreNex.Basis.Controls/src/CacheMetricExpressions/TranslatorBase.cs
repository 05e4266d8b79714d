using System.CodeDom;
using ModelGraph;

namespace CacheMetricExpressions
{
	/// <summary>
	/// The base of the code forms of a table function: the references to the fields that hold its
	/// points.
	/// </summary>
	public abstract class TranslatorBase
	{
		protected TranslatorBase()
		{
		}

		/// <summary>
		/// Return the reference to the field of the arguments of the table's points.
		/// </summary>
		public abstract CodeExpression CreateXReference(SimulationCodeTypes codeTypes);

		/// <summary>
		/// Return the reference to the field of the values of the table's points.
		/// </summary>
		public abstract CodeExpression CreateYReference(SimulationCodeTypes codeTypes);
	}
}
