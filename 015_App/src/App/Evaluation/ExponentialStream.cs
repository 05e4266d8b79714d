namespace App.Evaluation
{
	using Core2 = global::Core2;
	/// <summary>
	/// Stream form of exponential, used outside transact space.
	/// </summary>
	public class ExponentialStream : App.Expressions.ComputationFunction
	{
		public ExponentialStream(CodeDomAdapters.Expression a)
		{
			this.Arg = a;
		}

		/// <summary>
		/// Evaluation yields an empty stream; only probing declares the backing variable.
		/// </summary>
		public override CodeDomAdapters.Expression Derivative(Core2.DataUnit info)
		{
			return (new EmptyStreamExpression()).Derivative(info);
		}

		public override CodeDomAdapters.Expression Gradient(Core2.DataUnit info)
		{
			Core2.ChangeArgs mt = info.GetContext();
			// The static counter starts at 1 and keeps each generated timer name distinct within
			// the process.
			string name = "(exponential-stream-" + (_Counter++) + ")";
			Core2.DataUnit ret = new Models.TimerNode(mt, name).Value().Lookup("(value)");
			info.GetInputs().Add(ret);
			ret.SetCategory(Core2.Status.Value4);
			ret.SetValue(new App.Translation.StreamExpression(this.Arg));
			return new global::Expressions.MapReference(ret);
		}

		public override string ToString()
		{
			return "Stream.exponential(" + this.Arg + ")";
		}

		private CodeDomAdapters.Expression Arg;

		private static long _Counter = 1;
	}
}
