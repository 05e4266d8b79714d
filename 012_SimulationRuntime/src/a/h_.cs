namespace a
{
	/// <summary>
	/// The events of a result source: refreshed, updated, reallocated and transacted. The upper-case
	/// methods add a handler, the lower-case ones remove it.
	/// </summary>
	public interface h
	{
		void C(global::a.H handler);

		void c(global::a.H handler);

		void A(global::a.H handler);

		void a(global::a.H handler);

		void D(global::a.H handler);

		void d(global::a.H handler);

		void P(global::a.P handler);

		void p(global::a.P handler);
	}
}
