using App.Facility;
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The net present value of a stream: <c>npv</c>. The discount factor starts at 1 and falls
	/// at the rate; the discounted stream is summed from the initial value, the current step's
	/// share added, and the sum scaled by the factor.
	/// </summary>
	public class NormalParamMatrixNode : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression stream;
		private readonly Expression rate;
		private readonly Expression initial;
		private readonly Expression factor;
		private readonly Expression timeStep;

		public NormalParamMatrixNode(Expression stream, Expression rate, Expression initial, Expression factor)
			: this(stream, rate, initial, factor, Expression.Rate)
		{
		}

		public NormalParamMatrixNode(Expression stream, Expression rate, Expression initial, Expression factor, Expression timeStep)
		{
			this.stream = stream;
			this.rate = rate;
			this.initial = initial;
			this.factor = factor;
			this.timeStep = timeStep;
		}

		/// <summary>
		/// The value at the start: the initial value and one step of the discounted stream, scaled
		/// by the factor.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			return ((this.initial + this.timeStep * this.stream / this.Beta(this.rate, this.timeStep)) * this.factor).Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			ChangeNotice node = new Models.TimerNode(unit.GetContext(), "(" + this.Name() + "-" + (counter++).ToString() + ")");
			DataUnit stream = node.Value().Lookup("(stream)");
			DataUnit rate = node.Value().Lookup("(rate)");
			DataUnit initial = node.Value().Lookup("(initial)");
			DataUnit factor = node.Value().Lookup("(factor)");
			DataUnit dt = node.Value().Lookup("(dt)");
			DataUnit df = node.Value().Lookup("(df)");
			DataUnit accum = node.Value().Lookup("(accum)");
			DataUnit value = node.Value().Lookup("(value)");
			DataUnit result = node.Value().Lookup("(result)");
			unit.GetInputs().Add(result);
			stream.SetValue(this.stream);
			rate.SetValue(this.rate);
			initial.SetValue(this.initial);
			factor.SetValue(this.factor);
			dt.SetValue(this.timeStep);
			Expression beta = this.Beta(new InstanceExpression(rate), new InstanceExpression(dt));
			df.SetValue(new IntegrateExpression(-new InstanceExpression(df) * new InstanceExpression(rate) / beta, 1.0 / beta));
			accum.SetValue(new IntegrateExpression(new InstanceExpression(stream) * new InstanceExpression(df), new InstanceExpression(initial)));
			value.SetValue((new InstanceExpression(accum) + new InstanceExpression(dt) * new InstanceExpression(stream) * new InstanceExpression(df)) * new InstanceExpression(factor));
			result.SetValue(this.Result(value, stream, rate, initial, factor, dt));
			return new global::Expressions.MapReference(result);
		}

		/// <summary>
		/// The divisor of the discount factor and of its fall: 1.
		/// </summary>
		protected virtual Expression Beta(Expression rate, Expression timeStep)
		{
			return 1.0;
		}

		protected virtual CodeGenerator Result(DataUnit value, DataUnit stream, DataUnit rate, DataUnit initial, DataUnit factor, DataUnit timeStep)
		{
			return new App.Poisson.NormalParamMatrix(value, stream, rate, initial, factor, timeStep);
		}

		protected virtual string Name()
		{
			return "npv";
		}

		public override string ToString()
		{
			return this.Name() + " (" + this.stream + ", " + this.rate + ", " + this.initial + ", " + this.factor + ")";
		}
	}
}
