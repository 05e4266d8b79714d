namespace Expressions
{
	/// <summary>
	/// Represents a value that returns the number of facility captures.
	/// </summary>
	public partial class CaptureCountFunction : global::D.r
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CaptureCountFunction"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public CaptureCountFunction(
			global::b.f facility
			)
		{
			this.facilityEntity = facility;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				context.T().C());
			return (
				(global::b.f) new global::Distributions.S(
				0)
				).Evaluate(context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				context.T().C());
			return new global::Expressions.CaptureCountFunction(
				this.facilityEntity.EvaluateStream(context));
		}
		/// <summary>
		/// Gets a static type information for entity.
		/// </summary>
		public override global::a.d DeriveType()
		{
			if (global::a.K.L(
				this.facilityEntity.DeriveType().A())) {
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
				this.facilityEntity.DeriveTypeStrict().A())) {
				return new global::a.d(
					global::a.K.aia);
			}
			throw new global::c.x(
				this.facilityEntity,
				"Expected the facility entity");
		}
		/// <summary>
		/// Wrap in quotes.
		/// </summary>
		public override string ToSimulationCode(string safeIdentifier)
		{
			return string.Format(
				"simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityCaptureCountBlockExpression (r));\n}})",
				this.facilityEntity.ToSimulationCode(
				safeIdentifier));
		}
		/// <summary>
		/// Create an actual code expression.
		/// </summary>
		public override global::A.w CreateCodeBuilder()
		{
			return new CaptureCountBuilder(
				this);
		}
		/// <summary>
		/// Create an actual code expression with specified arguments.
		/// </summary>
		/// <param name="args">Arguments specified for data reference.</param>
		public override global::A.w CreateCodeBuilder(System.CodeDom.CodeExpression[] args)
		{
			return new CaptureCountBuilder(
				this, args);
		}
		/// <summary>
		/// Returns a string that represents the facility captur count.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.captureCount({this.facilityEntity})";
		}
		/// <summary>
		/// Represents a value of the Qualeto data type.
		/// </summary>
		protected class CaptureCountBuilder : global::D.F, global::A.w
		{
			public CaptureCountBuilder(CaptureCountFunction data)
			{
				this.A = (global::D.B) data.facilityEntity.CreateCodeBuilder();
			}
			public CaptureCountBuilder(CaptureCountFunction data, System.CodeDom.CodeExpression[] args)
			{
				this.A = (global::D.B) data.facilityEntity.CreateCodeBuilder(
					args);
			}

			public virtual System.CodeDom.CodeExpression CountAsEntity()
			{
				return global::B.a.A(
					this.GetValueExpression());
			}

			public virtual System.CodeDom.CodeExpression GetValueExpression()
			{
				return global::C.k.A(
					this.A);
			}

			public virtual System.CodeDom.CodeExpression CountAsCollection()
			{
				return global::B.a.B(
					this.GetValueExpression());
			}
		}
	}
	/// <summary>
	/// Represents a computation that returns the number of captures of the specified facility.
	/// </summary>
	public partial class CaptureCountStream : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CaptureCountStream"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public CaptureCountStream(
			global::b.f facility
			)
		{
			this.captureCountBody = facility;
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
				(global::b.f) new global::Distributions.S(
				0)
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
				$"(facility-capture-count-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				global::a.A.C);
			tmp1.A(
				(global::b.c) new global::g.g(
				this.captureCountBody));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the facility captur count.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.captureCount({this.captureCountBody})";
		}
	}
	/// <summary>
	/// Returns the number of captures of the specified facility.
	/// </summary>
	public partial class CaptureCountDispatcher : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CaptureCountDispatcher"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public CaptureCountDispatcher(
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
					(global::b.f) new global::Expressions.CaptureCountFunction(
					this.A)
					).Evaluate(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The Facility.captureCount function cannot be nested within block computation")
					);
			} else {
				return (
					(global::b.f) new global::Expressions.CaptureCountStream(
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
					(global::b.f) new global::Expressions.CaptureCountFunction(
					this.A)
					).EvaluateStream(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The Facility.captureCount function cannot be nested within block computation")
					);
			} else {
				return (
					(global::b.f) new global::Expressions.CaptureCountStream(
					this.A)
					).EvaluateStream(context);
			}
		}
		/// <summary>
		/// Returns a string that represents the facility captur count.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.captureCount({this.A})";
		}
	}
}
