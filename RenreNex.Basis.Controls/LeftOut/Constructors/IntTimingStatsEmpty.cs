namespace Constructors {
	/// <summary>
	/// Represents a computation that returns the empty integer timing statistics.
	/// </summary>
	public class IntTimingStatsEmpty : global::E.I {

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public IntTimingStatsEmpty ()
		{
		}

		/// <summary>
		/// Reduce the reference.
		/// </summary>
		/// <param name="env">the specified environment of variables</param>
		/// <returns>the reference</returns>
		public override global::C.Expression Specialize (global::a.CodeContext env)
		{
			// This expression has no operands or variables, so reducing it leaves it unchanged.
			return this;
		}
		
		/// <summary>
		/// Reduce and normalize the reference.
		/// </summary>
		/// <param name="env">the specified environment of variables</param>
		/// <returns>the reference</returns>
		public override global::C.Expression Generalize (global::a.CodeContext env)
		{
			return this;
		}
		
		/// <summary>
		/// Generate the program text for compilation and running.
		/// </summary>
		/// <param name="env">specifies the environment of dynamic variables and types.</param>
		/// <returns>The program</returns>
		public override string EmitCode (string env)
		{
			// This is the integer counterpart of FloatTimingStatsEmpty; it must use
			// FromIntTimingStats so the wrapped kind matches.
			return
				"simulation.Return(" +
					"TranslationOptionModule.FromIntTimingStats(" +
					"TimingStatsModule.EmptyInt32s))";
		}

		/// <summary>
		/// Return the input and output types.
		/// </summary>
		/// <returns>The types</returns>
		public override global::a.CodeExpressionInfo ComputeSafe ()
		{
			// The safe and checked type results are always the same, because this expression has
			// no operands that could fail.
			return new global::a.CodeExpressionInfo (global::ExpressionSemantics.ScalarKind.aqm);
		}
		
		/// <summary>
		/// Return the input and output types.
		/// </summary>
		/// <returns>The types</returns>
		public override global::a.CodeExpressionInfo ComputeChecked ()
		{
			return new global::a.CodeExpressionInfo (global::ExpressionSemantics.ScalarKind.aqm);
		}
		
		/// <summary>
		/// Generate the program text for compilation and running.
		/// </summary>
		/// <returns>The program</returns>
		public override global::CodeExpressions.CodeExpressionResult CreateEmitter ()
		{
			return new EmptyInt32sCodeEmitter (this);
		}
		
		/// <summary>
		/// Generate the program text for compilation and running.
		/// </summary>
		/// <param name="args">specifies the named arguments</param>
		/// <returns>The program</returns>
		public override global::CodeExpressions.CodeExpressionResult CreateEmitter (System.CodeDom.CodeExpression[] args)
		{
			// The named arguments are ignored, as in the other overload.
			return new EmptyInt32sCodeEmitter (this);
		}

		/// <summary>
		/// Return the string representation of this expression.
		/// </summary>
		/// <returns>The string representation</returns>
		public override string ToString ()
		{
			return "IntTimingStats.empty";
		}
		
		/// <summary>
		/// Provides a specialized member reference.
		/// </summary>
		protected class EmptyInt32sCodeEmitter : global::d.IOffsetAccess, global::CodeExpressions.CodeExpressionResult {

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="expr">the expression to be specialized</param>
			public EmptyInt32sCodeEmitter (IntTimingStatsEmpty expr)
			{
			}

			/// <summary>
			/// Represents itself by a native code.
			/// </summary>
			public virtual System.CodeDom.CodeExpression ToCodeExpression ()
			{
				// EmptyInt32s is looked up by name in TimingStatsModule, so the string has to
				// match that member exactly.
				return new System.CodeDom.CodePropertyReferenceExpression (
					new System.CodeDom.CodeTypeReferenceExpression (typeof(Simulation.Qualeto.TimingStatsModule)),
					"EmptyInt32s");
			}
		}
	}
}	
