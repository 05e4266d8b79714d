using CodeDomAdapters;
using Core2;

namespace App.Evaluation
{
	/// <summary>
	/// The net present value of a stream, counted from the end of each period: <c>npve</c>.
	/// </summary>
	public class NormalParamVectorNode : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression stream;
		private readonly Expression rate;
		private readonly Expression initial;
		private readonly Expression factor;
		private readonly Expression accumulated;

		public NormalParamVectorNode(Expression stream, Expression rate, Expression initial, Expression factor)
			: this(stream, rate, initial, factor, new App.Functions2.ConstantReturn(0))
		{
		}

		public NormalParamVectorNode(Expression stream, Expression rate, Expression initial, Expression factor, Expression accumulated)
		{
			this.stream = stream;
			this.rate = rate;
			this.initial = initial;
			this.factor = factor;
			this.accumulated = accumulated;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return this.Create(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			return this.Create(unit);
		}

		private Expression Create(DataUnit unit)
		{
			ChangeNotice node = new Models.TimerNode(unit.GetContext(), "(npve-" + (counter++).ToString() + ")");
			DataUnit value = node.Value().Lookup("(value)");
			DataUnit x = node.Value().Lookup("(x)");
			DataUnit x0 = node.Value().Lookup("(x0)");
			DataUnit y0 = node.Value().Lookup("(y0)");
			DataUnit yn = node.Value().Lookup("(yn)");
			DataUnit xn = node.Value().Lookup("(xn)");
			unit.GetInputs().Add(value);
			x.SetValue(this.stream);
			x0.SetValue(this.rate);
			y0.SetValue(this.initial);
			yn.SetValue(this.factor);
			xn.SetValue(this.accumulated);
			value.SetCategory(Status.Value4);
			value.SetValue(new App.Poisson.NormalParamVector(value, x, x0, y0, yn, xn));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "npve (" + this.stream + ", " + this.rate + ", " + this.initial + ", " + this.factor + ")";
		}
	}
}
