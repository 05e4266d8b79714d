namespace Constructors {
	/// <summary>
	/// Represents a computation that returns the empty floating-point timing statistics.
	/// </summary>
	public class FloatTimingStatsEmpty : global::E.I {

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public FloatTimingStatsEmpty ()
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
			// The empty statistics are wrapped as a translation option and returned as a pure
			// simulation value, with nothing bound.
			return
				"simulation.Return(" +
					"TranslationOptionModule.FromDoubleTimingStats(" +
					"TimingStatsModule.EmptyDoubles))";
		}

		/// <summary>
		/// Return the input and output types.
		/// </summary>
		/// <returns>The types</returns>
		public override global::a.CodeExpressionInfo ComputeSafe ()
		{
			// The safe and checked type results are always the same, because this expression has
			// no operands that could fail.
			return new global::a.CodeExpressionInfo (global::ExpressionSemantics.ScalarKind.s);
		}
		
		/// <summary>
		/// Return the input and output types.
		/// </summary>
		/// <returns>The types</returns>
		public override global::a.CodeExpressionInfo ComputeChecked ()
		{
			return new global::a.CodeExpressionInfo (global::ExpressionSemantics.ScalarKind.s);
		}
		
		/// <summary>
		/// Generate the program text for compilation and running.
		/// </summary>
		/// <returns>The program</returns>
		public override global::CodeExpressions.CodeExpressionResult CreateEmitter ()
		{
			// Neither overload needs the named arguments, because the emitted code is a plain
			// static property reference.
			return new EmptyDoublesCodeEmitter (this);
		}
		
		/// <summary>
		/// Generate the program text for compilation and running.
		/// </summary>
		/// <param name="args">specifies the named arguments</param>
		/// <returns>The program</returns>
		public override global::CodeExpressions.CodeExpressionResult CreateEmitter (System.CodeDom.CodeExpression[] args)
		{
			return new EmptyDoublesCodeEmitter (this);
		}

		/// <summary>
		/// Return the string representation of this expression.
		/// </summary>
		/// <returns>The string representation</returns>
		public override string ToString ()
		{
			return "FloatTimingStats.empty";
		}
		
		/// <summary>
		/// Provides a specialized member reference.
		/// </summary>
		protected class EmptyDoublesCodeEmitter : global::d.IFallbackAccess, global::CodeExpressions.CodeExpressionResult {

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="expr">the expression to be specialized</param>
			public EmptyDoublesCodeEmitter (FloatTimingStatsEmpty expr)
			{
			}

			/// <summary>
			/// Represents itself by a native code.
			/// </summary>
			public virtual System.CodeDom.CodeExpression ToCodeExpression ()
			{
				// This refers to the property through the TimingStatsModule type, so renaming that
				// member breaks it at runtime and not at compile time.
				return new System.CodeDom.CodePropertyReferenceExpression (
					new System.CodeDom.CodeTypeReferenceExpression (typeof(Simulation.Qualeto.TimingStatsModule)), 
					"EmptyDoubles");
			}
		}
	}
}	
