namespace Expressions
{
	/// <summary>
	/// Represents an expression that gets to know whether the facility is interrupted.
	/// </summary>
	public partial class InterruptedFunction : global::D.r
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InterruptedFunction"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public InterruptedFunction(
			global::b.f facility
			)
		{
			this.interruptedEntity = facility;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				context.T().C());
			return (
				(global::b.f) new global::CodeGen.de(
				false)
				).Evaluate(context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				context.T().C());
			return new global::Expressions.InterruptedFunction(
				this.interruptedEntity.EvaluateStream(context));
		}
		/// <summary>
		/// Gets a static type information for entity.
		/// </summary>
		public override global::a.d DeriveType()
		{
			if (global::a.K.L(
				this.interruptedEntity.DeriveType().A())) {
				return new global::a.d(
					global::a.K.aia);
			}
			return global::a.d.aeu;
		}
		/// <summary>
		/// Gets a dynamic type information for entity.
		/// </summary>
		public override global::a.d DeriveTypeStrict()
		{
			if (global::a.K.L(
				this.interruptedEntity.DeriveTypeStrict().A())) {
				return new global::a.d(
					global::a.K.aia);
			}
			throw new global::c.x(
				this.interruptedEntity,
				"Expected the facility entity");
		}
		/// <summary>
		/// Wrap in quotes.
		/// </summary>
		public override string ToSimulationCode(string safeIdentifier)
		{
			return string.Format(
				"simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityInterruptedBlockExpression (r));\n}})",
				this.interruptedEntity.ToSimulationCode(
				safeIdentifier));
		}
		/// <summary>
		/// Create an actual code expression.
		/// </summary>
		public override global::A.w CreateCodeBuilder()
		{
			return new InterruptedBuilder(
				this);
		}
		/// <summary>
		/// Create an actual code expression with specified arguments.
		/// </summary>
		/// <param name="args">Arguments specified for data reference.</param>
		public override global::A.w CreateCodeBuilder(System.CodeDom.CodeExpression[] args)
		{
			return new InterruptedBuilder(
				this, args);
		}
		/// <summary>
		/// Returns a string that represents the facility interrupted marker.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.isInterrupted({this.interruptedEntity})";
		}

		/// <summary>
		/// Represents a value of the Qualeto data type.
		/// </summary>
		protected class InterruptedBuilder : global::D.F, global::A.w
		{
			public InterruptedBuilder(InterruptedFunction data)
			{
				this.A = (global::D.B) data.interruptedEntity.CreateCodeBuilder();
			}

			public InterruptedBuilder(InterruptedFunction data, System.CodeDom.CodeExpression[] args)
			{
				this.A = (global::D.B) data.interruptedEntity.CreateCodeBuilder(
					args);
			}

			public virtual System.CodeDom.CodeExpression InterruptedAsEntity()
			{
				return global::B.a.A(
					this.InterruptedAsCollection());
			}

			public virtual System.CodeDom.CodeExpression InterruptedValueExpression()
			{
				return global::B.a.chp(
					this.InterruptedAsCollection());
			}

			public virtual System.CodeDom.CodeExpression InterruptedAsCollection()
			{
				return global::C.m.A(
					this.A);
			}
		}
	}
	/// <summary>
	/// Returns a computation that calculates a state of the interrupted flag.
	/// </summary>
	public partial class InterruptedStream : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InterruptedStream"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public InterruptedStream(
			global::b.f facility
			)
		{
			this.interruptedBody = facility;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				!context.T().C() ||
				context.T().J());
			return (
				(global::b.f) new global::CodeGen.de(
				false)
				).Evaluate(context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				!context.T().C() ||
				context.T().J());
			var timeServ = context.T();
			var tmp1 = new global::f.u(
				timeServ,
				$"(facility-interrupted-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				global::a.A.C);
			tmp1.A(
				(global::b.c) new global::g.i(
				this.interruptedBody));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the facility interrupted marker.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.isInterrupted({this.interruptedBody})";
		}
	}
	/// <summary>
	/// Returns Boolean values, which marks whether the facility was interrupted during the current simulation time.
	/// </summary>
	public partial class InterruptedDispatcher : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InterruptedDispatcher"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public InterruptedDispatcher(
			global::b.f facility
			)
		{
			this.A = facility;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			if (context.T().C()) {
				return (
					(global::b.f) new global::Expressions.InterruptedFunction(
					this.A)
					).Evaluate(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The Facility.isInterrupted function cannot be nested within block computation")
					);
			} else {
				return (
					(global::b.f) new global::Expressions.InterruptedStream(
					this.A)
					).Evaluate(context);
			}
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			if (context.T().C()) {
				return (
					(global::b.f) new global::Expressions.InterruptedFunction(
					this.A)
					).EvaluateStream(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The Facility.isInterrupted function cannot be nested within block computation")
					);
			} else {
				return (
					(global::b.f) new global::Expressions.InterruptedStream(
					this.A)
					).EvaluateStream(context);
			}
		}
		/// <summary>
		/// Returns a string that represents the facility interrupted marker.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.isInterrupted({this.A})";
		}
	}
}
