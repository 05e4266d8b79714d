/*
 * Turns a facility capture-count expression into a reference to a newly created timer-backed data
 * unit, for use outside block computations. Gradient asserts the context is not a plain transact
 * space. It then builds a uniquely named timer node, adds its value unit to the caller's inputs,
 * marks it Value4 and stores a CaptureCountExpression in it. Derivative returns the derivative of
 * a constant zero.
 */
#define TRACE

namespace App.Evaluation
{
	using ModelGraph = global::ModelGraph;
	public class CaptureCountStream : App.Expressions.ComputationFunction
	{
		public CaptureCountStream(CodeDomAdapters.Expression fac)
		{
			this.FacilityExpr = fac;
		}

		public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit info)
		{
			// Defining TRACE at the top keeps these Trace.Assert checks compiled in. The check
			// passes for non-transact contexts and for nested sub-spaces.
			System.Diagnostics.Trace.Assert(!info.GetContext().IsTransactSpace() || info.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
			return (new App.FunctionTerms.ConstantReturn(0)).Derivative(info);
		}

		public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit info)
		{
			System.Diagnostics.Trace.Assert(!info.GetContext().IsTransactSpace() || info.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
			ModelGraph.ChangeArgs mt = info.GetContext();
			// _Counter starts at zero, so the first name is (facility-capture-count-0). Each later
			// call takes the next number.
			string name = "(facility-capture-count-" + (_Counter++) + ")";
			ModelGraph.DataUnit ret = new Models.TimerNode(mt, name).Value().Lookup("(value)");
			// The new unit is added to the input list of info before it is configured.
			info.GetInputs().Add(ret);
			ret.SetCategory(ModelGraph.Status.Value4);
			ret.SetValue(new App.Translation.CaptureCountExpression(this.FacilityExpr));
			return new global::Expressions.MapReference(ret);
		}

		public override string ToString()
		{
			return "Facility.captureCount(" + this.FacilityExpr + ")";
		}

		private CodeDomAdapters.Expression FacilityExpr;

		private static long _Counter;
	}
}
