/*
 * Turns a run block into a result wrapping a new value. Each evaluation takes the context's run,
 * names a sub-run with a counter shared by all instances, builds it, registers its value in the
 * context's variables, and attaches an evaluator for the block's expression and range.
 */
using System.Threading.Tasks;

namespace Blocks
{
	public class RunBlock : Simulations.Lang.BlockExpr
	{
		private Simulations.Lang.Expr expr;
		private Simulations.Lang.Expr range;
		/// <summary>
		/// Set to 1 by the static constructor and advanced by both evaluate methods, so names go
		/// "(run-block-1)", "(run-block-2)" and so on.
		/// </summary>
		private static long n;

		public RunBlock(Simulations.Lang.Expr expr, Simulations.Lang.Expr range)
		{
			this.expr = expr;
			this.range = range;
		}

		/// <summary>
		/// Unlike Evaluate, this unwraps both operands and wraps the evaluator in a Run over the
		/// value's expression.
		/// </summary>
		public override Simulations.Lang.Expr EvaluateGuarded(Simulations.Lang.Code.Context cxt)
		{
			var x = cxt.Run;
			var tn = "(run-block-" + (RunBlock.n++).ToString() + ")";
			var v = new Simulation.Qualeto.Run(x, tn).Build().Result("(value)");
			cxt.Vars.Add(v);
			v.Add(new Simulations.Lang.Run(v.Expression,
				new App.Translation.RunCounters.EvalRunBlock(Simulations.Lang.Expr.Unwrap(expr),
				Simulations.Lang.Expr.Unwrap(range))));
			return new Simulations.Lang.Result(v);
		}

		public override Simulations.Lang.Expr Evaluate(Simulations.Lang.Code.Context cxt)
		{
			var x = cxt.Run;
			var tn = "(run-block-" + (RunBlock.n++).ToString() + ")";
			var v = new Simulation.Qualeto.Run(x, tn).Build().Result("(value)");
			cxt.Vars.Add(v);
			v.Add(new App.Translation.RunCounters.EvalRunBlock(expr, range));
			return new Simulations.Lang.Result(v);
		}

		public override string ToString()
		{
			// A null operand prints as empty text, giving "Block.run (, )".
			return "Block.run (" + expr?.ToString() + ", " + range?.ToString() + ")";
		}

		static RunBlock()
		{
			n = 1L;
		}
	}
}
