/*
 * Represents erlang(a1, a2) as a generator block. Its CreateInstance produces an ErlangCall code
 * generator over the two stored arguments.
 */
namespace App.FunctionTerms
{
	public class Erlang : App.Facility.GeneratorBlock
	{
		public Erlang(CodeDomAdapters.Expression a1, CodeDomAdapters.Expression a2)
		{
			this.Arg1 = a1;
			this.Arg2 = a2;
		}

		protected override CodeDomAdapters.CodeGenerator CreateInstance()
		{
			return new global::Simulation.Expressions.ErlangCall(this.Arg1, this.Arg2);
		}

		public override string ToString()
		{
			return "erlang(" + this.Arg1 + ", " + this.Arg2 + ")";
		}

		private CodeDomAdapters.Expression Arg1;

		private CodeDomAdapters.Expression Arg2;
	}
}
