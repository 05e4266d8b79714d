using CodeDomAdapters;
using ModelGraph;
using App.Evaluation;
using App.Facility;
using App.Poisson;
namespace App.Functions
{
	/// <summary>Represents the normal distribution modeling function.</summary>
	public class NormalFunction : GeneratorBlock
	{
		private readonly Expression mean;

		private readonly Expression deviation;

		/// <summary>Represents the normal distribution modeling function.</summary>
		public NormalFunction(Expression mean, Expression deviation)
		{
			this.mean = mean;
			this.deviation = deviation;
		}

		/// <summary>Gets the generator.</summary>
		protected override CodeGenerator CreateInstance()
		{
			// Mean and deviation are passed on unevaluated; the generator receives the expressions
			// themselves.
			return new App.Poisson.NormalBinding(mean, deviation);
		}

		/// <summary>Return a text representation of this object.</summary>
		public override string ToString()
		{
			return "normal(" + mean + ", " + deviation + ")";
		}
	}

	/// <summary>Represents the normal sequence modeling function.</summary>
	public class NormalParamFunction : DelegatingProcess
	{
		private readonly Expression mean;

		private readonly Expression deviation;

		/// <summary>Represents the normal sequence modeling function.</summary>
		public NormalParamFunction(Expression mean, Expression deviation)
		{
			this.mean = mean;
			this.deviation = deviation;
		}

		/// <summary>Gets the generator.</summary>
		protected override CodeGenerator CreateParamInstance()
		{
			return new NormalParam(mean, deviation);
		}

		/// <summary>Return a text representation of this object.</summary>
		public override string ToString()
		{
			return "normalParam(" + mean + ", " + deviation + ")";
		}
	}

	/// <summary>Represents the normal distribution modeling function.</summary>
	public class NormalBlockFunction : ContextualNode
	{
		private readonly Expression mean;

		private readonly Expression deviation;

		/// <summary>Represents the normal distribution modeling function.</summary>
		public NormalBlockFunction(Expression mean, Expression deviation)
		{
			this.mean = mean;
			this.deviation = deviation;
		}

		/// <summary>Represents the normal distribution modeling function.</summary>
		public NormalBlockFunction(Expression mean, Expression deviation, Expression source) : base(source)
		{
			this.mean = mean;
			this.deviation = deviation;
		}

		/// <summary>Simplifies the term.</summary>
		public override Expression Derivative(DataUnit unit)
		{
			// Option 3 is tested first: in that context the block form acts as the plain normal
			// generator instead of a block computation.
			if (unit.GetContext().IsLocked())
			{
				return new NormalFunction(mean, deviation).Derivative(unit);
			}
			// Under option 18 the function is rejected with an error term rather than compiled,
			// since it is allowed only at the top level of block computations.
			if (unit.GetContext().HasLockedAncestor())
			{
				return new ErrorMessage("The normal function can be used only on the top level of block computations");
			}
			// Any other context falls back to the base block handling.
			return base.Derivative(unit);
		}

		/// <summary>Simplifies the term.</summary>
		public override Expression Gradient(DataUnit unit)
		{
			if (unit.GetContext().IsLocked())
			{
				// Same context rules as Evaluate, but the plain generator is evaluated through its
				// nested entry point.
				return new NormalFunction(mean, deviation).Gradient(unit);
			}
			if (unit.GetContext().HasLockedAncestor())
			{
				return new ErrorMessage("The normal function can be used only on the top level of block computations");
			}
			return base.Gradient(unit);
		}

		/// <summary>Gets the generator.</summary>
		protected override CodeGenerator CreateOptionalInstance()
		{
			// Without a source term the two-argument generator is built; with one, the source is
			// passed as a third argument.
			if (Argument == null)
			{
				return new App.Poisson.NormalInitBinding(mean, deviation);
			}
			return new App.Poisson.NormalInitBinding(mean, deviation, Argument);
		}

		/// <summary>Return a text representation of this object.</summary>
		public override string ToString()
		{
			// The text form shows the source as a third argument only when it is present, matching
			// the generator chosen.
			if (Argument == null)
			{
				return "normal (" + mean + ", " + deviation + ")";
			}
			return "normal (" + mean + ", " + deviation + ", " + Argument + ")";
		}
	}
}
