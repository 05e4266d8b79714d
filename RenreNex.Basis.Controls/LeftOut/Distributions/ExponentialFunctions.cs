namespace Distributions
{
	/// <summary>
	/// Represents the exponential stream argument.
	/// </summary>
	public partial class ExponentialFunction : global::FacilityStatistics.l
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExponentialFunction"/> class.
		/// </summary>
		/// <param name="mean">The mean of exponential distribution.</param>
		public ExponentialFunction(global::b.f mean) : base()
		{
			this.A = mean;
		}
		/// <summary>
		/// Required to overriden in derived classes.
		/// </summary>
		protected override global::b.c CreateInnerFunction()
		{
			return new global::J.l(
				this.A
				);
		}
		/// <summary>
		/// Returns a string that represents the exponential stream.
		/// </summary>
		public override string ToString()
		{
			return $"exponential({this.A})";
		}
	}
	/// <summary>
	/// Represents a stream that returns random values with exponential distribution,
	/// where the first argument sets a parameter of distribution.
	/// </summary>
	public partial class ExponentialParamFunction : global::FacilityStatistics.M
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExponentialParamFunction"/> class.
		/// </summary>
		/// <param name="param">The parameter of exponential distribution.</param>
		public ExponentialParamFunction(global::b.f param) : base()
		{
			this.A = param;
		}
		/// <summary>
		/// Required to overriden in derived classes.
		/// </summary>
		protected override global::b.c CreateInnerFunction()
		{
			return new global::J.m(
				this.A
				);
		}
		/// <summary>
		/// Returns a string that represents the exponential stream.
		/// </summary>
		public override string ToString()
		{
			return $"exponentialParam({this.A})";
		}
	}
}
namespace Expressions
{
	/// <summary>
	/// Represents a stream with values from the exponential distribution.
	/// </summary>
	public partial class ExponentialStream : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExponentialStream"/> class.
		/// </summary>
		/// <param name="omega">The parameter of the exponential distribution.</param>
		public ExponentialStream(
			global::b.f omega
			) : base()
		{
			this.exponentialBody = omega;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			return new global::Expressions.EmptyStream(
				).Evaluate(
				context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			var timeServ = context.T();
			var tmp1 = new global::f.u(
				timeServ,
				$"(exponential-stream-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				global::a.A.C);
			tmp1.A(
				(global::b.c) new global::g.G(
				this.exponentialBody));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the exponential stream.
		/// </summary>
		public override string ToString()
		{
			return $"Stream.exponential({this.exponentialBody})";
		}
		/// <summary>
		/// Initializes the counter of generated names.
		/// </summary>
		static ExponentialStream()
		{
			A = 1L;
		}
	}
}
namespace Distributions
{
	/// <summary>
	/// Represents the exponential stream argument.
	/// </summary>
	public partial class ExponentialWithParamFunction : global::FacilityStatistics.m
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExponentialWithParamFunction"/> class.
		/// </summary>
		/// <param name="mean">The mean of exponential distribution.</param>
		public ExponentialWithParamFunction(global::b.f mean) : base()
		{
			this.A = mean;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ExponentialWithParamFunction"/> class.
		/// </summary>
		/// <param name="mean">The mean of exponential distribution.</param>
		/// <param name="reg">The optional name of stream registry for further observing the stream.</param>
		public ExponentialWithParamFunction(
			global::b.f mean,
			global::b.f reg) : base(reg)
		{
			this.A = mean;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			if (context.T().C()) {
				return (
					(global::b.f) new global::Distributions.ExponentialFunction(
					this.A)
					).Evaluate(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The exponential function can be used only on the top level of block computations")
					);
			}
			return base.Evaluate(context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			if (context.T().C()) {
				return (
					(global::b.f) new global::Distributions.ExponentialFunction(
					this.A)
					).EvaluateStream(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The exponential function can be used only on the top level of block computations")
					);
			}
			return base.EvaluateStream(context);
		}
		/// <summary>
		/// Required to overriden in derived classes.
		/// </summary>
		protected override global::b.c CreateInnerFunction()
		{
			if (this.arn == null) {
				return new global::J.M(
					this.A);
			} else {
				return new global::J.M(
					this.A,
					this.arn);
			}
		}
		/// <summary>
		/// Returns a string that represents the exponential stream.
		/// </summary>
		public override string ToString()
		{
			if (this.arn == null) {
				return $"exponential({this.A})";
			} else {
				return $"exponential({this.A}, {this.arn})";
			}
		}
	}
}
