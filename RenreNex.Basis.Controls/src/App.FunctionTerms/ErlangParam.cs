/*
 * Represents erlangParam(a1, a2) as a delegating process. CreateParamInstance supplies an
 * ErlangParam code generator built over both stored arguments.
 */
namespace App.FunctionTerms
{
	public class ErlangParam : App.Facility.DelegatingProcess
	{
		public ErlangParam(CodeDomAdapters.Expression a1, CodeDomAdapters.Expression a2)
		{
			this.Arg1 = a1;
			this.Arg2 = a2;
		}

		protected override CodeDomAdapters.CodeGenerator CreateParamInstance()
		{
			return new global::Simulation.Expressions.ErlangParam(this.Arg1, this.Arg2);
		}

		public override string ToString()
		{
			return "erlangParam(" + this.Arg1 + ", " + this.Arg2 + ")";
		}

		private CodeDomAdapters.Expression Arg1;

		private CodeDomAdapters.Expression Arg2;
	}
}
