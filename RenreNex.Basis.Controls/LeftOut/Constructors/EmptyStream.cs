namespace Constructors {
	/// <summary>
	/// Represents the empty stream.
	/// </summary>
	public class EmptyStream : global::E.Block {

		// variable number
		private static long counter = 1L;
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public EmptyStream ()
		{
		}

		/// <summary>
		/// Reduce the reference.
		/// </summary>
		/// <param name="env">the specified environment of variables</param>
		/// <returns>the reference</returns>
		public override global::C.Expression Specialize (global::a.CodeContext env)
		{
			global::a.Environment tenv = env.T ();
			global::a.CodeContext env2;
			// The counter is static and shared by all instances, so each reduction gets a unique
			// component name such as "(empty-stream-2)". The increment is not atomic.
			long n = counter++;
			env2 = new global::Translation.Expressions.ComponentBuilder (tenv, "(empty-stream-" + n + ")").e ().b ("(value)");
			// The new context is registered with the enclosing one before anything is added to it.
			env.v ().F (env2);
			env2.A (
				new global::i.Assignment (
					env2.aD (),
					new global::Modules.rr ()));
			return new global::G.Handle (env2);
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
			// Generalize draws from the same counter as Specialize, so repeated reductions give
			// distinct names.
			long n = counter++;
			env2 = new global::Translation.Expressions.ComponentBuilder (tenv, "(empty-stream-" + n + ")").e ().b ("(value)");
			env.v ().F (env2);
			env2.A (global::a.b.C);
			env2.A (
				new global::Modules.rr ());
			return new global::G.Handle (env2);
		}

		/// <summary>
		/// Return the string representation of this computation.
		/// </summary>
		/// <returns>The string representation</returns>
		public override string ToString ()
		{
			return "Stream.empty";
		}		
	}
}	
