namespace Expressions
{
	/// <summary>
	/// Represents the empty stream.
	/// </summary>
	public partial class EmptyStream : global::D.s
	{
		private static long A;
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			var timeServ = context.T();
			var tmp1 = new global::f.u(
				timeServ,
				$"(empty-stream-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				(global::b.c) new global::g.z(tmp1.aD(
					), new global::g.e()));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			var timeServ = context.T();
			var tmp1 = new global::f.u(
				timeServ,
				$"(empty-stream-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				global::a.A.C);
			tmp1.A(
				(global::b.c) new global::g.e());
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the empty stream.
		/// </summary>
		public override string ToString()
		{
			return "Stream.empty";
		}
		/// <summary>
		/// Initializes the counter of generated names.
		/// </summary>
		static EmptyStream()
		{
			A = 1L;
		}
	}
	/// <summary>
	/// Represents a stream that enters the block at a certain time.
	/// </summary>
	public partial class EnterBlockStream : global::D.s
	{
		private static long A;
		/// <summary>
		/// Initializes a new instance of the <see cref="EnterBlockStream"/> class.
		/// </summary>
		/// <param name="data">The stream data.</param>
		/// <param name="time">The arrival time.</param>
		public EnterBlockStream(global::b.f data, global::b.f time)
		{
			this.enterBody = data;
			this.a = time;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			return new global::FacilityStatistics.N(
				).Evaluate(
				context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			var timeServ = context.T();
			var tmp1 = new global::f.U(
				timeServ,
				$"(enter-block-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				(global::b.c) new global::g.nr(
				this.enterBody,
				this.a));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the stream entrance at a certain point of time.
		/// </summary>
		public override string ToString()
		{
			return $"Block.enter({this.enterBody}, {this.a})";
		}
		/// <summary>
		/// Initializes the counter of generated names.
		/// </summary>
		static EnterBlockStream()
		{
			A = 1L;
		}
	}
	/// <summary>
	/// Represents a stream with values from the Erlang distribution.
	/// </summary>
	public partial class ErlangStream : global::D.s
	{
		private static long A;
		/// <summary>
		/// Initializes a new instance of the <see cref="ErlangStream"/> class.
		/// </summary>
		/// <param name="xs">The first parameter of the Erlang distribution.</param>
		/// <param name="dt">The second parameter of the Erlang distribution.</param>
		public ErlangStream(global::b.f xs, global::b.f dt)
		{
			this.erlangBody = xs;
			this.a = dt;
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f Evaluate(global::a.cg context)
		{
			return new global::Expressions.EmptyStream(
				).Evaluate(
				context);
		}
		/// <summary>
		/// Create an actual computation in F#.
		/// </summary>
		public override global::b.f EvaluateStream(global::a.cg context)
		{
			var timeServ = context.T();
			var tmp1 = new global::f.u(
				timeServ,
				$"(erlang-stream-{A++})").E().b("(value)");
			context.v().F(tmp1);
			tmp1.A(
				global::a.A.C);
			tmp1.A(
				(global::b.c) new global::g.oe(
				this.erlangBody,
				this.a));
			return new global::F.l(tmp1);
		}
		/// <summary>
		/// Returns a string that represents the Erlang stream.
		/// </summary>
		public override string ToString()
		{
			return $"Stream.erlang({this.erlangBody}, {this.a})";
		}
		/// <summary>
		/// Initializes the counter of generated names.
		/// </summary>
		static ErlangStream()
		{
			A = 1L;
		}
	}
}
