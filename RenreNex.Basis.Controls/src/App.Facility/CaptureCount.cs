/*
 * Chooses how Facility.captureCount is evaluated from the caller's context. In a transact space it
 * delegates to CaptureWorkingStateNumberFunc. In a nested transact sub-space it returns an
 * ErrorMessage term. Anywhere else it delegates to CaptureCountStream. Derivative and Gradient
 * make the same three-way choice, each building a fresh helper and forwarding the call.
 */
namespace App.Facility
{
	using ModelGraph = global::ModelGraph;
	public class CaptureCount : App.Expressions.ComputationFunction
	{
		public CaptureCount(CodeDomAdapters.Expression fac)
		{
			this.FacilityExpr = fac;
		}

		public override CodeDomAdapters.Expression Derivative(ModelGraph.DataUnit info)
		{
			if (info.GetContext().IsTransactSpace())
				return (new App.Evaluation.CaptureWorkingStateNumberFunc(this.FacilityExpr)).Derivative(info);
			if (info.GetContext().IsNestedTransactSubSpace())
				return new App.Evaluation.ErrorMessage("The Facility.captureCount function cannot be nested within block computation");
			// This line is reached only when the context is neither a transact space nor a nested
			// sub-space, so the assertion in CaptureCountStream holds.
			return (new App.Evaluation.CaptureCountStream(this.FacilityExpr)).Derivative(info);
		}

		public override CodeDomAdapters.Expression Gradient(ModelGraph.DataUnit info)
		{
			if (info.GetContext().IsTransactSpace())
				return (new App.Evaluation.CaptureWorkingStateNumberFunc(this.FacilityExpr)).Gradient(info);
			if (info.GetContext().IsNestedTransactSubSpace())
				return new App.Evaluation.ErrorMessage("The Facility.captureCount function cannot be nested within block computation");
			// Same order as in Derivative, so both methods always pick the same target for a given
			// context.
			return (new App.Evaluation.CaptureCountStream(this.FacilityExpr)).Gradient(info);
		}

		public override string ToString()
		{
			return "Facility.captureCount(" + this.FacilityExpr + ")";
		}

		private CodeDomAdapters.Expression FacilityExpr;
	}
}
