/*
 * Builds an Erlang stream term from two argument expressions. Gradient creates a uniquely named
 * timer node in the caller's context and adds its value unit to the caller's inputs. It marks the
 * unit Value4, fills it with an ErlangStreamCombinator over both arguments and returns a map
 * reference to it. Derivative defers to an empty stream's derivative.
 */
namespace App.Evaluation
{
	using ModelGraph = global::ModelGraph;
	public class ErlangStream : App.Expressions.ComputationFunction
	{
		public ErlangStream(CodeDomAdapters.Expression a1, CodeDomAdapters.Expression a2)
		{
			this.Arg1 = a1;
			this.Arg2 = a2;
		}

		public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit info)
		{
			return (new EmptyStreamExpression()).Derivative(info);
		}

		public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit info)
		{
			ModelGraph.ChangeArgs mt = info.GetContext();
			string name = "(erlang-stream-" + (_Counter++) + ")";
			ModelGraph.DataUnit ret = new Models.TimerNode(mt, name).Value().Lookup("(value)");
			info.GetInputs().Add(ret);
			ret.SetCategory(ModelGraph.Status.Value4);
			ret.SetValue(new App.Translation.ErlangStreamCombinator(this.Arg1, this.Arg2));
			return new global::Expressions.MapReference(ret);
		}

		public override string ToString()
		{
			return "Stream.erlang(" + this.Arg1 + ", " + this.Arg2 + ")";
		}

		private CodeDomAdapters.Expression Arg1;

		private CodeDomAdapters.Expression Arg2;

		/// <summary>
		/// Starts at 1, so the first generated name is (erlang-stream-1).
		/// </summary>
		private static long _Counter = 1;
	}
}
