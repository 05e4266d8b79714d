/*
 * Defines two one-argument exponential terms that differ only in base class and generated code.
 * Exponential is a generator block producing an ExponentialExpression. ExponentialParam is a
 * delegating process producing an ExponentialParamExpression.
 */
namespace App.FunctionTerms
{
	public class Exponential : App.Facility.GeneratorBlock
	{
		public Exponential(CodeDomAdapters.Expression a)
		{
			this.Arg = a;
		}

		protected override CodeDomAdapters.CodeGenerator CreateInstance()
		{
			return new global::Simulation.Expressions.ExponentialExpression(this.Arg);
		}

		public override string ToString()
		{
			return "exponential(" + this.Arg + ")";
		}

		private CodeDomAdapters.Expression Arg;
	}

	/// <summary>
	/// Keeps its own copy of the argument, apart from Exponential.
	/// </summary>
	public class ExponentialParam : App.Facility.DelegatingProcess
	{
		public ExponentialParam(CodeDomAdapters.Expression a)
		{
			this.Arg = a;
		}

		protected override CodeDomAdapters.CodeGenerator CreateParamInstance()
		{
			return new global::Simulation.Expressions.ExponentialParamExpression(this.Arg);
		}

		public override string ToString()
		{
			return "exponentialParam(" + this.Arg + ")";
		}

		private CodeDomAdapters.Expression Arg;
	}
}
