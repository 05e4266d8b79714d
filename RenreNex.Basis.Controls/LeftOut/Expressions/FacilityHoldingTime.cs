namespace Expressions
{
	/// <summary>
	/// Represents an expression that returns the facility total utilisation time.
	/// </summary>
	public partial class HoldingTimeFunction : global::D.r
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HoldingTimeFunction"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public HoldingTimeFunction(
			global::b.f facility
			)
		{
			this.holdingTimeEntity = facility;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				context.T().C());
			return (
				(global::b.f) new global::Expressions.O(
				)).Evaluate(context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				context.T().C());
			return new global::Expressions.HoldingTimeFunction(
				this.holdingTimeEntity.EvaluateStream(context));
		}
		/// <summary>
		/// Gets a static type information for entity.
		/// </summary>
		public override global::a.d DeriveType()
		{
			if (global::a.K.L(
				this.holdingTimeEntity.DeriveType().A())) {
				return new global::a.d(
					global::a.K.R);
			}
			return global::a.d.aeu;
		}
		/// <summary>
		/// Gets a dynamic type information for entity.
		/// </summary>
		public override global::a.d DeriveTypeStrict()
		{
			if (global::a.K.L(
				this.holdingTimeEntity.DeriveTypeStrict().A())) {
				return new global::a.d(
					global::a.K.R);
			}
			throw new global::c.x(
				this.holdingTimeEntity,
				"Expected the facility entity");
		}
		/// <summary>
		/// Wrap in quotes.
		/// </summary>
		public override string ToSimulationCode(string safeIdentifier)
		{
			return string.Format(
				"simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityHoldingTimeBlockExpression (r));\n}})",
				this.holdingTimeEntity.ToSimulationCode(
				safeIdentifier));
		}
		/// <summary>
		/// Create an actual code expression.
		/// </summary>
		public override global::A.w CreateCodeBuilder()
		{
			return new HoldingTimeBuilder(
				this);
		}
		/// <summary>
		/// Create an actual code expression with specified arguments.
		/// </summary>
		/// <param name="args">Arguments specified for data reference.</param>
		public override global::A.w CreateCodeBuilder(System.CodeDom.CodeExpression[] args)
		{
			return new HoldingTimeBuilder(
				this, args);
		}
		/// <summary>
		/// Returns a string that represents the facility holding time.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.holdingTime({this.holdingTimeEntity})";
		}
		/// <summary>
		/// Represents a value of the Qualeto data type.
		/// </summary>
		protected class HoldingTimeBuilder : global::D.A, global::A.w
		{
			public HoldingTimeBuilder(HoldingTimeFunction data)
			{
				this.A = (global::D.B) data.holdingTimeEntity.CreateCodeBuilder();
			}
			public HoldingTimeBuilder(HoldingTimeFunction data, System.CodeDom.CodeExpression[] args)
			{
				this.A = (global::D.B) data.holdingTimeEntity.CreateCodeBuilder(
					args);
			}

			public virtual System.CodeDom.CodeExpression GetTimeExpression()
			{
				return global::C.M.A(
					this.A);
			}
		}
	}
	/// <summary>
	/// Returns a computation that calculates the facility total utilisation time.
	/// </summary>
	public partial class HoldingTimeStream : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HoldingTimeStream"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public HoldingTimeStream(
			global::b.f facility
			)
		{
			this.holdingTimeBody = facility;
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
				(global::b.f) new global::Expressions.O(
				)).Evaluate(context);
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
				$"(facility-holding-time-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				global::a.A.C);
			tmp1.A(
				(global::b.c) new global::g.I(
				this.holdingTimeBody));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the facility holding time.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.holdingTime({this.holdingTimeBody})";
		}
	}
	/// <summary>
	/// Returns a stream with values obtained by the facility's holding time.
	/// </summary>
	public partial class HoldingTimeDispatcher : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HoldingTimeDispatcher"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public HoldingTimeDispatcher(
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
					(global::b.f) new global::Expressions.HoldingTimeFunction(
					this.A)
					).Evaluate(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The Facility.holdingTime function cannot be nested within block computation")
					);
			} else {
				return (
					(global::b.f) new global::Expressions.HoldingTimeStream(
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
					(global::b.f) new global::Expressions.HoldingTimeFunction(
					this.A)
					).EvaluateStream(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The Facility.holdingTime function cannot be nested within block computation")
					);
			} else {
				return (
					(global::b.f) new global::Expressions.HoldingTimeStream(
					this.A)
					).EvaluateStream(context);
			}
		}
		/// <summary>
		/// Returns a string that represents the facility holding time.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.holdingTime({this.A})";
		}
	}
}
