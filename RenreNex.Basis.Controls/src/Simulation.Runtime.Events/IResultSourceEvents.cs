namespace Simulation.Runtime.Events
{
	/// <summary>
	/// The events of a result source: refreshed, updated, reallocated and transacted. The upper-case
	/// methods add a handler, the lower-case ones remove it.
	/// </summary>
	public interface IResultSourceEvents
	{
		void C(global::Simulation.Runtime.Events.ResultSourceHandler handler);

		void c(global::Simulation.Runtime.Events.ResultSourceHandler handler);

		void A(global::Simulation.Runtime.Events.ResultSourceHandler handler);

		void a(global::Simulation.Runtime.Events.ResultSourceHandler handler);

		void D(global::Simulation.Runtime.Events.ResultSourceHandler handler);

		void d(global::Simulation.Runtime.Events.ResultSourceHandler handler);

		void P(global::Simulation.Runtime.Events.ResultTransactionHandler handler);

		void p(global::Simulation.Runtime.Events.ResultTransactionHandler handler);
	}
}
