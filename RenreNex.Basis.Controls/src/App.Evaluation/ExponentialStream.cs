/*
 * Builds an exponential stream term from one argument. Gradient creates a uniquely named timer
 * node, links its value unit as an input of the caller, marks it Value4 and stores a
 * StreamExpression over the argument, returning a map reference. Derivative uses an empty stream's
 * derivative.
 */
namespace App.Evaluation
{
	using ModelGraph = global::ModelGraph;
	public class ExponentialStream : App.Expressions.ComputationFunction
	{
		public ExponentialStream(CodeDomAdapters.Expression a)
		{
			this.Arg = a;
		}

		public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit info)
		{
			return (new EmptyStreamExpression()).Derivative(info);
		}

		public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit info)
		{
			ModelGraph.ChangeArgs mt = info.GetContext();
			string name = "(exponential-stream-" + (_Counter++) + ")";
			ModelGraph.DataUnit ret = new Models.TimerNode(mt, name).Value().Lookup("(value)");
			info.GetInputs().Add(ret);
			ret.SetCategory(ModelGraph.Status.Value4);
			ret.SetValue(new App.Translation.StreamExpression(this.Arg));
			return new global::Expressions.MapReference(ret);
		}

		public override string ToString()
		{
			return "Stream.exponential(" + this.Arg + ")";
		}

		private CodeDomAdapters.Expression Arg;

		/// <summary>
		/// Starts at 1, so the first name is (exponential-stream-1).
		/// </summary>
		private static long _Counter = 1;
	}
}
