namespace Constructors {
	/// <summary>
	/// Represents a computation that entersthe block to continue the current process.
	/// </summary>
	public class EnterBlock : global::E.Block {
		
		// computation number
		private static long counter = 1L;

		// the block expression
		private global::C.Expression block;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="d">the block expression</param>
		/// <param name="a">the block argument expression</param>
		public EnterBlock (global::C.Expression d, global::C.Expression a)
		{
			this.block = d;
			this.a = a;
		}
		
		/// <summary>
		/// Reduce the reference.
		/// </summary>
		/// <param name="env">the specified environment of variables</param>
		/// <returns>the reference</returns>
		public override global::C.Expression Specialize (global::a.CodeContext env)
		{
			// Specialize ignores the block and its argument, and always produces an identity
			// block.
			return new global::Blocks.IdentityBlock ().Forward (env);
		}

		/// <summary>
		/// Reduce and normalize the reference.
		/// </summary>
		/// <param name="env">the specified environment of variables</param>
		/// <returns>the reference</returns>
		public override global::C.Expression Generalize (global::a.CodeContext env)
		{
			global::a.Environment tenv = env.T ();
			global::a.CodeContext env2;
			// The counter is static and shared by all instances; names run "(enter-block-1)",
			// "(enter-block-2)", and so on.
			long n = counter++;
			env2 = new global::Translation.Expressions.BlockBuilder (tenv, "(enter-block-" + n + ")").e ().b ("(value)");
			env.v ().F (env2);
			// The block and its argument are passed on without being reduced against the
			// environment.
			env2.A (
				new global::Modules.G (
					this.block,
					this.a));
			return new global::G.Handle (env2);
		}
		
		/// <summary>
		/// Return the string representation of this computation.
		/// </summary>
		/// <returns>The string representation</returns>
		public override string ToString ()
		{
			return "Block.enter(" + this.block + ", " + this.a + ")";
		}
	}
}	
