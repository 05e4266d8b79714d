namespace Expressions
{
	/// <summary>
	/// Represents a value that returns the current number of facility users.
	/// </summary>
	public partial class CountFunction : global::D.r
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CountFunction"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public CountFunction(
			global::b.f facility
			)
		{
			this.countEntity = facility;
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
				1)
				).Evaluate(context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				context.T().C());
			return new global::Expressions.CountFunction(
				this.countEntity.EvaluateStream(context));
		}
		/// <summary>
		/// Gets a static type information for entity.
		/// </summary>
		public override global::a.d DeriveType()
		{
			if (global::a.K.L(
				this.countEntity.DeriveType().A())) {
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
				this.countEntity.DeriveTypeStrict().A())) {
				return new global::a.d(
					global::a.K.aia);
			}
			throw new global::c.x(
				this.countEntity,
				"Expected the facility entity");
		}
		/// <summary>
		/// Wrap in quotes.
		/// </summary>
		public override string ToSimulationCode(string safeIdentifier)
		{
			return string.Format(
				"simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityCountBlockExpression (r));\n}})",
				this.countEntity.ToSimulationCode(
				safeIdentifier));
		}
		/// <summary>
		/// Create an actual code expression.
		/// </summary>
		public override global::A.w CreateCodeBuilder()
		{
			return new CountBuilder(
				this);
		}
		/// <summary>
		/// Create an actual code expression with specified arguments.
		/// </summary>
		/// <param name="args">Arguments specified for data reference.</param>
		public override global::A.w CreateCodeBuilder(System.CodeDom.CodeExpression[] args)
		{
			return new CountBuilder(
				this, args);
		}
		/// <summary>
		/// Returns a string that represents the facility count.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.count({this.countEntity})";
		}
		/// <summary>
		/// Represents a value of the Qualeto data type.
		/// </summary>
		protected class CountBuilder : global::D.F, global::A.w
		{
			public CountBuilder(CountFunction data)
			{
				this.A = (global::D.B) data.countEntity.CreateCodeBuilder();
			}
			public CountBuilder(CountFunction data, System.CodeDom.CodeExpression[] args)
			{
				this.A = (global::D.B) data.countEntity.CreateCodeBuilder(
					args);
			}

			public virtual System.CodeDom.CodeExpression CountAsEntity()
			{
				return global::B.a.A(
					this.GetValueExpression());
			}

			public virtual System.CodeDom.CodeExpression GetValueExpression()
			{
				return global::C.L.A(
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
	/// Returns a computation that calculates the facility count.
	/// </summary>
	public partial class CountStream : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CountStream"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public CountStream(
			global::b.f facility
			)
		{
			this.countBody = facility;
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
				1)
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
				$"(facility-count-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				global::a.A.C);
			tmp1.A(
				(global::b.c) new global::g.H(
				this.countBody));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the facility count.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.count({this.countBody})";
		}
	}
	/// <summary>
	/// Represents a value that returns the facility count statistics.
	/// </summary>
	public partial class CountStatsFunction : global::D.r
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CountStatsFunction"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public CountStatsFunction(
			global::b.f facility
			)
		{
			this.countStatsEntity = facility;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				context.T().C());
			return (
				(global::b.f) new global::FacilityStatistics.P(
				(global::b.f) new global::Expressions.p(
				), (global::b.f) new global::Distributions.S(
				1))
				).Evaluate(context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				context.T().C());
			return new global::Expressions.CountStatsFunction(
				this.countStatsEntity.EvaluateStream(context));
		}
		/// <summary>
		/// Gets a static type information for entity.
		/// </summary>
		public override global::a.d DeriveType()
		{
			if (global::a.K.L(
				this.countStatsEntity.DeriveType().A())) {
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
				this.countStatsEntity.DeriveTypeStrict().A())) {
				return new global::a.d(
					global::a.K.R);
			}
			throw new global::c.x(
				this.countStatsEntity,
				"Expected the facility entity");
		}
		/// <summary>
		/// Wrap in quotes.
		/// </summary>
		public override string ToSimulationCode(string safeIdentifier)
		{
			return string.Format(
				"simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityCountStatsBlockExpression (r));\n}})",
				this.countStatsEntity.ToSimulationCode(
				safeIdentifier));
		}
		/// <summary>
		/// Create an actual code expression.
		/// </summary>
		public override global::A.w CreateCodeBuilder()
		{
			return new CountStatsBuilder(
				this);
		}
		/// <summary>
		/// Create an actual code expression with specified arguments.
		/// </summary>
		/// <param name="args">Arguments specified for data reference.</param>
		public override global::A.w CreateCodeBuilder(System.CodeDom.CodeExpression[] args)
		{
			return new CountStatsBuilder(
				this, args);
		}
		/// <summary>
		/// Returns a string that represents the facility count statistics.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.countStats({this.countStatsEntity})";
		}
		/// <summary>
		/// Represents a value of the Qualeto data type.
		/// </summary>
		protected class CountStatsBuilder : global::D.D, global::A.w
		{
			public CountStatsBuilder(CountStatsFunction data)
			{
				this.A = (global::D.B) data.countStatsEntity.CreateCodeBuilder();
			}
			public CountStatsBuilder(CountStatsFunction data, System.CodeDom.CodeExpression[] args)
			{
				this.A = (global::D.B) data.countStatsEntity.CreateCodeBuilder(
					args);
			}

			public virtual System.CodeDom.CodeExpression GetStatsExpression()
			{
				return global::C.l.A(
					this.A);
			}
		}
	}
	/// <summary>
	/// Returns a computation that calculates the facility count statistics.
	/// </summary>
	public partial class CountStatsStream : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CountStatsStream"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public CountStatsStream(
			global::b.f facility
			)
		{
			this.countStatsBody = facility;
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
				(global::b.f) new global::FacilityStatistics.P(
				(global::b.f) new global::Expressions.p(
				), (global::b.f) new global::Distributions.S(
				1))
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
				$"(facility-count-stats-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				global::a.A.C);
			tmp1.A(
				(global::b.c) new global::g.h(
				this.countStatsBody));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the facility count statistics.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.countStats({this.countStatsBody})";
		}
	}
	/// <summary>
	/// Returns a stream with values that represent facility count statistics.
	/// </summary>
	public partial class CountStatsDispatcher : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CountStatsDispatcher"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public CountStatsDispatcher(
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
					(global::b.f) new global::Expressions.CountStatsFunction(
					this.A)
					).Evaluate(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The Facility.countStats function cannot be nested within block computation")
					);
			} else {
				return (
					(global::b.f) new global::Expressions.CountStatsStream(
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
					(global::b.f) new global::Expressions.CountStatsFunction(
					this.A)
					).EvaluateStream(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The Facility.countStats function cannot be nested within block computation")
					);
			} else {
				return (
					(global::b.f) new global::Expressions.CountStatsStream(
					this.A)
					).EvaluateStream(context);
			}
		}
		/// <summary>
		/// Returns a string that represents the facility count statistics.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.countStats({this.A})";
		}
	}
	/// <summary>
	/// Returns a stream with simulation results produced by the facility count.
	/// </summary>
	public partial class CountDispatcher : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CountDispatcher"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public CountDispatcher(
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
					(global::b.f) new global::Expressions.CountFunction(
					this.A)
					).Evaluate(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The Facility.count function cannot be nested within block computation")
					);
			} else {
				return (
					(global::b.f) new global::Expressions.CountStream(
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
					(global::b.f) new global::Expressions.CountFunction(
					this.A)
					).EvaluateStream(context);
			} else if (context.T().J()) {
				return (
					(global::b.f) new global::Expressions.ErrorExpression(
					"The Facility.count function cannot be nested within block computation")
					);
			} else {
				return (
					(global::b.f) new global::Expressions.CountStream(
					this.A)
					).EvaluateStream(context);
			}
		}
		/// <summary>
		/// Returns a string that represents the facility count.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.count({this.A})";
		}
	}
}
