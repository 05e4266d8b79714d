namespace Expressions {
	/// <summary>
	/// Represents the Erlang distribution.
	/// </summary>
	public class Erlang : global::Blocks.GeneratorBlock {
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="shape">the shape parameter</param>
		/// <param name="scale">the scale parameter</param>
		public Erlang (global::C.Expression shape, global::C.Expression scale)
		{
			this.A = shape;
			this.a = scale;
		}

		/// <summary>
		/// Return the result expression.
		/// </summary>
		/// <returns>The expression</returns>
		protected override global::C.CodeVisitor CreateErlangDistribution ()
		{
			// Shape and scale are passed in that order; swapping them changes the distribution.
			return new global::L.X (this.A, this.a);
		}

		/// <summary>
		/// Return the string representation of this distribution.
		/// </summary>
		/// <returns>The string representation</returns>
		public override string ToString ()
		{
			return "erlang(" + this.A + ", " + this.a + ")";
		}
	}
}	
