namespace Expressions
{
	/// <summary>
	/// Represents an error message.
	/// </summary>
	public partial class ErrorExpression : global::D.r
	{
		private string errorMessage2;
		/// <summary>
		/// Initializes a new instance of the <see cref="ErrorExpression"/> class.
		/// </summary>
		/// <param name="message">The error message.</param>
		public ErrorExpression(string message)
		{
			this.errorMessage2 = message;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			return (global::b.f) this;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			return (global::b.f) this;
		}
		/// <summary>
		/// Gets a static type information for entity.
		/// </summary>
		public override global::a.d DeriveType()
		{
			return global::a.d.aeu;
		}
		/// <summary>
		/// Gets a dynamic type information for entity.
		/// </summary>
		public override global::a.d DeriveTypeStrict()
		{
			throw new global::c.x(
				(global::b.f) this,
				this.errorMessage2);
		}
		/// <summary>
		/// Wrap in quotes.
		/// </summary>
		public override string ToSimulationCode(string safeIdentifier)
		{
			throw new System.InvalidOperationException();
		}
		/// <summary>
		/// Create an actual code expression.
		/// </summary>
		public override global::A.w CreateCodeBuilder()
		{
			throw new System.InvalidOperationException();
		}
		/// <summary>
		/// Create an actual code expression with specified arguments.
		/// </summary>
		/// <param name="args">Arguments specified for data reference.</param>
		public override global::A.w CreateCodeBuilder(System.CodeDom.CodeExpression[] args)
		{
			throw new System.InvalidOperationException();
		}
		/// <summary>
		/// Returns a string that represents the data value.
		/// </summary>
		public override string ToString()
		{
			return $"errorMessage(\"{errorMessage2}\")";
		}
	}
}
