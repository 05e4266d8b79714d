namespace Constructors {
	/// <summary>
	/// Represents a binary expression that joins two floating-point timing statistics. 
	/// </summary>
	public class FloatTimingStatsAdd : global::E.I {

		// the first expression
		private global::C.Expression x;

		// the second expression
		private global::C.Expression y;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="x">the first expression</param>
		/// <param name="y">the second expression</param>
		/// <param name="left_eff">the left effect, where the value-dependent changes are defined</param>
		protected FloatTimingStatsAdd (global::C.Expression x, global::C.Expression y, global::C.Expression left_eff)
		{
			// The protected constructor lets the rewriting methods carry a left effect along, and
			// the emitters build an emitter from it.
			this.x = x;
			this.y = y;
			this.B = left_eff;
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="x">the first expression</param>
		/// <param name="y">the second expression</param>
		public FloatTimingStatsAdd (global::C.Expression x, global::C.Expression y)
		{
			this.x = x;
			this.y = y;
			// Instances made through this public constructor have no left effect, so CreateEmitter
			// would call into a null reference until the expression has been passed through
			// Specialize or Generalize.
			this.B = null;
		}

		/// <summary>
		/// Reduce the expression.
		/// </summary>
		/// <param name="env">the specified environment of variables</param>
		/// <returns>the expression</returns>
		public override global::C.Expression Specialize (global::a.CodeContext env)
		{
			// Both operands are reduced against the same environment, and the result is always a
			// fresh instance carrying an effect, never this one.
			return
				new FloatTimingStatsAdd (
					this.x.Specialize (env), this.y.Specialize (env),
					global::C.Expression.anf.Generalize (env));
		}
        		
		/// <summary>
		/// Reduce and normalize the expression.
		/// </summary>
		/// <param name="env">the specified environment of variables</param>
		/// <returns>the expression</returns>
		public override global::C.Expression Generalize (global::a.CodeContext env)
		{
			// This mirrors Specialize, but it takes the effect from a different static expression
			// and normalizes the operands with Generalize.
			return
				new FloatTimingStatsAdd (
					this.x.Generalize (env), this.y.Generalize (env),
					global::C.Expression.anh.Generalize(env));
		}
		
		// analyse the type of result	
		private global::ExpressionSemantics.ScalarKind AnalyseType (global::ExpressionSemantics.ScalarKind x, global::ExpressionSemantics.ScalarKind y)
		{
			// The first operand is checked before the second, so when both are wrong the invalid
			// marker comes from the first test.
			if (!global::ExpressionSemantics.ScalarKind.o (x)) {
				return global::C.InvalidExpression.a;
			}
			if (!global::ExpressionSemantics.ScalarKind.B (y)) {
				return global::C.InvalidExpression.a;
			}
			return global::ExpressionSemantics.ScalarKind.S;
		}
		
		/// <summary>
		/// This gives the same answers as AnalyseType, but it throws instead of returning the
		/// invalid marker, and the error is attached to the offending operand.
		/// </summary>
		private global::ExpressionSemantics.ScalarKind CheckType (global::ExpressionSemantics.ScalarKind x, global::ExpressionSemantics.ScalarKind y)
		{
			if (!global::ExpressionSemantics.ScalarKind.o (x)) {
				throw new global::d.ExpressionException (this.x, "The first argument must be a floating-based timing statistics");
			}
			if (!global::ExpressionSemantics.ScalarKind.B (y)) {
				throw new global::d.ExpressionException (this.y, "The second argument must be a scalar");
			}
			return global::ExpressionSemantics.ScalarKind.S;
		}
		
		/// <summary>
		/// Return the input and output types.
		/// </summary>
		/// <returns>The types</returns>
		public override global::a.CodeExpressionInfo ComputeSafe ()
		{
			// The safe path never throws on a bad type; it passes the invalid marker on to the
			// caller.
			return new global::a.CodeExpressionInfo (this.AnalyseType (this.x.ComputeSafe ().A (), this.y.ComputeSafe ().A ()));
		}
		
		/// <summary>
		/// Return the input and output types.
		/// </summary>
		/// <returns>The types</returns>
		public override global::a.CodeExpressionInfo ComputeChecked ()
		{
			return new global::a.CodeExpressionInfo (this.CheckType (this.x.ComputeChecked ().A (), this.y.ComputeChecked ().A ()));
		}
		
		/// <summary>
		/// Generate the program text for compilation and running.
		/// </summary>
		/// <param name="env">specifies the environment of dynamic variables and types.</param>
		/// <returns>The program</returns>
		public override string EmitCode (string env)
		{
			// The first operand is bound to a and the second to b, so the emitted code runs x's
			// computation before y's. ReturnCode depends on these two names.
			return
				string.Format (
"simulation.Bind(" +
"{0}, " +
"function(a) {{ return " +
"simulation.Bind(" +
"{1}, " +
"function(b) {{ return " +
"{2}; " +
"}})" +
"}})",
					this.x.EmitCode (env),
					this.y.EmitCode (env),
					this.ReturnCode ());
		}
		
		/// <summary>
		/// The names a and b here must match the lambda parameters written by EmitCode.
		/// </summary>
		private string ReturnCode ()
		{
			return
				"simulation.Return(" +
					"TranslationOptionModule.DoubleTimingStatsAdd(a, b))";
		}

		/// <summary>
		/// Generate the program text for compilation and running.
		/// </summary>
		/// <returns>The program</returns>
		public override global::CodeExpressions.CodeExpressionResult CreateEmitter ()
		{
			return new AddCodeEmitter (this);
		}
		
		/// <summary>
		/// Generate the program text for compilation and running.
		/// </summary>
		/// <param name="args">specifies the named arguments</param>
		/// <returns>The program</returns>
		public override global::CodeExpressions.CodeExpressionResult CreateEmitter (System.CodeDom.CodeExpression[] args)
		{
			return new AddCodeEmitter (this, args);
		}

		/// <summary>
		/// Return the string representation of this binary expression.
		/// </summary>
		/// <returns>The string representation</returns>
		public override string ToString ()
		{
			return "FloatTimingStats.add(" + this.x + ", " + this.y + ")";
		}
		
		/// <summary>
		/// Provides a specialized expression.
		/// </summary>
		protected class AddCodeEmitter : global::d.IFallbackAccess, global::CodeExpressions.CodeExpressionResult {

			// the emitter of the second expression
			private global::d.CodeEmitterBase secondEmitter;
			
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="expr">the expression to be specialized</param>
			public AddCodeEmitter (FloatTimingStatsAdd expr)
			{
				// All three emitters are made in the constructor, so type mismatches in the casts
				// show up here and not later when the code expression is built.
				this.A = (global::d.IFallbackAccess)expr.x.CreateEmitter ();
				this.secondEmitter = (global::d.CodeEmitterBase)expr.y.CreateEmitter ();
				this.a = (global::d.CodeEmitterBase)expr.B.CreateEmitter ();
			}
			
			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			/// <param name="expr">the expression to be specialized</param>
			/// <param name="args">specifies the named arguments</param>
			public AddCodeEmitter (FloatTimingStatsAdd expr, System.CodeDom.CodeExpression[] args)
			{
				this.A = (global::d.IFallbackAccess)expr.x.CreateEmitter (args);
				this.secondEmitter = (global::d.CodeEmitterBase)expr.y.CreateEmitter (args);
				this.a = (global::d.CodeEmitterBase)expr.B.CreateEmitter (args);
			}

			/// <summary>
			/// Represents itself by a native code.
			/// </summary>
			public virtual System.CodeDom.CodeExpression ToCodeExpression ()
			{
				// The argument order is the first operand, the second operand, then the effect.
				return global::c.I.A (this.A, this.secondEmitter, this.a);
			}
		}
	}
}	
