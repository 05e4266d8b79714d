namespace Distributions
{
	/// <summary>
	/// Represents the Erlang stream argument.
	/// </summary>
	public partial class ErlangFunction : global::FacilityStatistics.m
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ErlangFunction"/> class.
		/// </summary>
		/// <param name="mean">The mean of Erlang distribution.</param>
		/// <param name="variance">The variance of Erlang distribution.</param>
		public ErlangFunction(
			global::b.f mean,
			global::b.f variance
			) : base()
		{
			this.A = mean;
			this.a = variance;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ErlangFunction"/> class.
		/// </summary>
		/// <param name="mean">The mean of Erlang distribution.</param>
		/// <param name="variance">The variance of Erlang distribution.</param>
		/// <param name="reg">The optional name of stream registry for further observing the stream.</param>
		public ErlangFunction(
			global::b.f mean,
			global::b.f variance,
			global::b.f reg) : base(reg)
		{
			this.A = mean;
			this.a = variance;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			if (context.T().C()) {
				return (
					(global::b.f) new global::Distributions.B(
					this.A,
					this.a)
					).Evaluate(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The erlang function can be used only on the top level of block computations")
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
					(global::b.f) new global::Distributions.B(
					this.A,
					this.a)
					).EvaluateStream(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The erlang function can be used only on the top level of block computations")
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
				return new global::J.J(
					this.A,
					this.a
					);
			} else {
				return new global::J.J(
					this.A,
					this.a,
					this.arn
					);
			}
		}
		/// <summary>
		/// Returns a string that represents the Erlang stream.
		/// </summary>
		public override string ToString()
		{
			if (this.arn == null) {
				return $"erlang({this.A}, {this.a})";
			} else {
				return $"erlang({this.A}, {this.a}, {this.arn})";
			}
		}
	}
}
