using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The net present value of a stream, counted from the end of each period: <c>npve</c>. The
	/// discount factor starts at 1 / (1 + rate * dt) and falls at rate / (1 + rate * dt).
	/// </summary>
	public class NormalParamVectorNode : NormalParamMatrixNode
	{
		public NormalParamVectorNode(Expression stream, Expression rate, Expression initial, Expression factor)
			: base(stream, rate, initial, factor)
		{
		}

		public NormalParamVectorNode(Expression stream, Expression rate, Expression initial, Expression factor, Expression timeStep)
			: base(stream, rate, initial, factor, timeStep)
		{
		}

		protected override Expression Beta(Expression rate, Expression timeStep)
		{
			return 1.0 + rate * timeStep;
		}

		protected override CodeGenerator Result(DataUnit value, DataUnit stream, DataUnit rate, DataUnit initial, DataUnit factor, DataUnit timeStep)
		{
			return new App.Poisson.NormalParamVector(value, stream, rate, initial, factor, timeStep);
		}

		protected override string Name()
		{
			return "npve";
		}
	}
}
