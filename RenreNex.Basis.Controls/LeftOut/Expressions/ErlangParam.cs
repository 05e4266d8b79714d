namespace Expressions {
	/// <summary>
	/// Represents the Erlang distribution with the alternative parameterization.
	/// </summary>
	public class ErlangParam : global::Blocks.WrapperBlock {
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="shape">the shape parameter</param>
		/// <param name="rate">the rate parameter</param>
		public ErlangParam (global::C.Expression shape, global::C.Expression rate)
		{
			this.A = shape;
			this.a = rate;
		}

		/// <summary>
		/// Return the result expression.
		/// </summary>
		/// <returns>The expression</returns>
		protected override global::C.CodeVisitor CreateErlangParamDistribution ()
		{
			// Shape and rate are passed in that order. This parameterization uses a rate, which is
			// different from the scale taken by Erlang.
			return new global::L.Y (this.A, this.a);
		}

		/// <summary>
		/// Return the string representation of this distribution.
		/// </summary>
		/// <returns>The string representation</returns>
		public override string ToString ()
		{
			return "erlangParam(" + this.A + ", " + this.a + ")";
		}
	}
}	
