namespace FacilityStatistics
{
	/// <summary>
	/// Represents an expression that returns a current queue length.
	/// </summary>
	public partial class QueueLengthFunction : global::D.r
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="QueueLengthFunction"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public QueueLengthFunction(
			global::b.f facility
			)
		{
			this.queueLengthEntity = facility;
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
			return new global::FacilityStatistics.QueueLengthFunction(
				this.queueLengthEntity.EvaluateStream(context));
		}
		/// <summary>
		/// Gets a static type information for entity.
		/// </summary>
		public override global::a.d DeriveType()
		{
			if (global::a.K.L(
				this.queueLengthEntity.DeriveType().A())) {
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
				this.queueLengthEntity.DeriveTypeStrict().A())) {
				return new global::a.d(
					global::a.K.aia);
			}
			throw new global::c.x(
				this.queueLengthEntity,
				"Expected the facility entity");
		}
		/// <summary>
		/// Wrap in quotes.
		/// </summary>
		public override string ToSimulationCode(string safeIdentifier)
		{
			return string.Format(
				"simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityQueueLengthBlockExpression (r));\n}})",
				this.queueLengthEntity.ToSimulationCode(
				safeIdentifier));
		}
		/// <summary>
		/// Create an actual code expression.
		/// </summary>
		public override global::A.w CreateCodeBuilder()
		{
			return new QueueLengthBuilder(
				this);
		}
		/// <summary>
		/// Create an actual code expression with specified arguments.
		/// </summary>
		/// <param name="args">Arguments specified for data reference.</param>
		public override global::A.w CreateCodeBuilder(System.CodeDom.CodeExpression[] args)
		{
			return new QueueLengthBuilder(
				this, args);
		}
		/// <summary>
		/// Returns a string that represents the facility queue length.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.queueLength({this.queueLengthEntity})";
		}
		/// <summary>
		/// Represents a value of the Qualeto data type.
		/// </summary>
		protected class QueueLengthBuilder : global::D.F, global::A.w
		{
			public QueueLengthBuilder(QueueLengthFunction data)
			{
				this.A = (global::D.B) data.queueLengthEntity.CreateCodeBuilder();
			}
			public QueueLengthBuilder(QueueLengthFunction data, System.CodeDom.CodeExpression[] args)
			{
				this.A = (global::D.B) data.queueLengthEntity.CreateCodeBuilder(
					args);
			}

			public virtual System.CodeDom.CodeExpression CountAsEntity()
			{
				return global::B.a.A(
					this.GetValueExpression());
			}

			public virtual System.CodeDom.CodeExpression GetValueExpression()
			{
				return global::C.N.A(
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
	/// Returns a computation that calculates the current queue length.
	/// </summary>
	public partial class QueueLengthStream : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="QueueLengthStream"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public QueueLengthStream(
			global::b.f facility
			)
		{
			this.queueLengthBody = facility;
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
				$"(facility-queue-length-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				global::a.A.C);
			tmp1.A(
				(global::b.c) new global::g.J(
				this.queueLengthBody));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the facility queue length.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.queueLength({this.queueLengthBody})";
		}
	}
	/// <summary>
	/// Represents an expression that returns the queue length statistics.
	/// </summary>
	public partial class QueueLengthStatsFunction : global::D.r
	{ 
		/// <summary>
		/// Initializes a new instance of the <see cref="QueueLengthStatsFunction"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public QueueLengthStatsFunction(
			global::b.f facility
			)
		{
			this.queueLengthStatsEntity = facility;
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
				0))
				).Evaluate(context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			System.Diagnostics.Trace.Assert(
				context.T().C());
			return new global::FacilityStatistics.QueueLengthStatsFunction(
				this.queueLengthStatsEntity.EvaluateStream(context));
		}
		/// <summary>
		/// Gets a static type information for entity.
		/// </summary>
		public override global::a.d DeriveType()
		{
			if (global::a.K.L(
				this.queueLengthStatsEntity.DeriveType().A())) {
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
				this.queueLengthStatsEntity.DeriveTypeStrict().A())) {
				return new global::a.d(
					global::a.K.R);
			}
			throw new global::c.x(
				this.queueLengthStatsEntity,
				"Expected the facility entity");
		}
		/// <summary>
		/// Wrap in quotes.
		/// </summary>
		public override string ToSimulationCode(string safeIdentifier)
		{
			return string.Format(
				"simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.FacilityQueueLengthStatsBlockExpression (r));\n}})",
				this.queueLengthStatsEntity.ToSimulationCode(
				safeIdentifier));
		}
		/// <summary>
		/// Create an actual code expression.
		/// </summary>
		public override global::A.w CreateCodeBuilder()
		{
			return new QueueLengthStatsBuilder(
				this);
		}
		/// <summary>
		/// Create an actual code expression with specified arguments.
		/// </summary>
		/// <param name="args">Arguments specified for data reference.</param>
		public override global::A.w CreateCodeBuilder(System.CodeDom.CodeExpression[] args)
		{
			return new QueueLengthStatsBuilder(
				this, args);
		}
		/// <summary>
		/// Returns a string that represents the facility queue length statistics.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.queueLengthStats({this.queueLengthStatsEntity})";
		}

		/// <summary>
		/// Represents a value of the Qualeto data type.
		/// </summary>
		protected class QueueLengthStatsBuilder : global::D.D, global::A.w
		{
			public QueueLengthStatsBuilder(QueueLengthStatsFunction data)
			{
				this.A = (global::D.B) data.queueLengthStatsEntity.CreateCodeBuilder();
			}
			public QueueLengthStatsBuilder(QueueLengthStatsFunction data, System.CodeDom.CodeExpression[] args)
			{
				this.A = (global::D.B) data.queueLengthStatsEntity.CreateCodeBuilder(
					args);
			}

			public virtual System.CodeDom.CodeExpression GetStatsExpression()
			{
				return global::C.n.A(
					this.A);
			}
		}
	}
	/// <summary>
	/// Represents a computation that returns the queue length statistics as a stream.
	/// </summary>
	public partial class QueueLengthStatsStream : global::D.s
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="QueueLengthStatsStream"/> class.
		/// </summary>
		/// <param name="facility">The facility.</param>
		public QueueLengthStatsStream(
			global::b.f facility
			)
		{
			this.queueLengthStatsBody = facility;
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
				0))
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
				$"(facility-queue-length-stats-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				global::a.A.C);
			tmp1.A(
				(global::b.c) new global::g.j(
				this.queueLengthStatsBody));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the facility queue length statistics.
		/// </summary>
		public override string ToString()
		{
			return $"Facility.queueLengthStats({this.queueLengthStatsBody})";
		}
	}
}
