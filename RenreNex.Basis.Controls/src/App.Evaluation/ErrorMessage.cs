/*
 * Carries an error message as an expression term. Derivative and Gradient return the same
 * instance, so the message passes through both transformations unchanged. Simplify reports
 * Tertiary, and Normalize throws InvalidTermException with the stored message. Describe and both
 * code-creation methods throw InvalidOperationException, so this term cannot be turned into code.
 */
namespace App.Evaluation
{
	using Core = global::Core;
	using ModelGraph = global::ModelGraph;
	public class ErrorMessage : App.Expressions.SamplingTermBase
	{
		public ErrorMessage(string msg)
		{
			this.Message = msg;
		}

		public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit info)
		{
			return this;
		}

		public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit info)
		{
			return this;
		}

		public override ModelGraph.Marker Simplify()
		{
			return ModelGraph.Marker.Tertiary;
		}

		public override ModelGraph.Marker Normalize()
		{
			// The term itself is passed along with the text, so the exception names the offending
			// term.
			throw new CacheMetricExpressions.InvalidTermException(this, this.Message);
		}

		public override string Describe(string prefix)
		{
			throw new System.InvalidOperationException();
		}

		public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes info)
		{
			throw new System.InvalidOperationException();
		}

		public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes info, System.CodeDom.CodeExpression[] ies)
		{
			throw new System.InvalidOperationException();
		}

		public override string ToString()
		{
			// The message is placed between quotes as it stands, with no escaping.
			return "errorMessage(\"" + this.Message + "\")";
		}

		private string Message;
	}
}
