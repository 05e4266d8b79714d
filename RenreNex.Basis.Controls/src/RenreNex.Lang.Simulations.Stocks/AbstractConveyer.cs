namespace RenreNex.Lang.Simulations.Stocks
{
	using System;

	///<summary>
	/// Implements a storage with support for hierarchical simulation.
	///</summary>
	///<remarks>
	/// The class supports either linear run as well as iterative run of the simulation model that is
	/// carried out in several runs.
	///</remarks>
	public abstract class AbstractConveyer : Conveyer
	{
		///<summary>
		/// Represents a chain of serially linked elements.
		///</summary>
		protected interface Chain
		{
			///<summary>
			/// Whether the chain is empty.
			///</summary>
			bool IsEmpty { get;}
			///<summary>
			/// Clear the chain.
			///</summary>
			void Clear();
			///<summary>
			/// Inflow the content.
			///</summary>
			///<param name="input">Input of inflow</param>
			///<param name="time">The Time of outflow.</param>
			void Inflow(double input, double time);
			///<summary>
			/// Outflow the content.
			///</summary>
			///<param name="time">The time.</param>
			/// <returns>Output of Outflow</returns>
			double Outflow(double time);
			///<summary>
			/// Leak the content.
			///</summary>
			///<param name="decayRate">Rate of decay.</param>
			///<param name="dtime">Delta t.</param>
			void Leak(double decayRate, double dtime);
			///<summary>
			/// Return the sum represented by the chain.
			///</summary>
			double Sum();
		}

		/// <summary>
		/// Holds the delayed contents; each portion is keyed by the time at which it leaves.
		/// </summary>
		private AbstractConveyer.Chain chain;
		private double capacity;
		private double sum;
		private double sumAfterLeak;
		private double outflowVolume;
		private double outflow;
		private double overflow;
		private double inflowVolumeCandidate;
		private double inflowVolume;
		private double inflow;
		private double maxinflowVolume;
		private double maxinflow;
		private double leakageflow;
		/// <summary>
		/// Step marker: 0 is idle, and 1 to 5 follow the phases of one step, so any call out of
		/// order throws.
		/// </summary>
		private int state;

		///<summary>
		/// Create a new instance of the <code>Conveyer</code> with the specified capacity.
		///</summary>
		protected abstract AbstractConveyer.Chain CreateChain(double capacity);

		///<summary>
		/// Create a new instance of the <code>Conveyer</code> with infinite capacity
		///</summary>
		public AbstractConveyer() : this(double.PositiveInfinity) { }

		///<summary>
		/// Create a new instance of the <code>Conveyer</code> with the specified capacity.
		///</summary>
		public AbstractConveyer(double capacity) {
			// Capacity is kept as given; infinity means inflow is never cut.
			this.capacity = capacity;
			chain = CreateChain (capacity);
			sum = 0.0;
		}

		///<summary>
		/// The maximum capacity of the storage. The value cannot be negative.
		///</summary>
		public double Capacity {
			get { return capacity; }
		}

		///<summary>
		/// Return the current contents sum of the conveyer.
		///</summary>
		///<returns>Content  sum at current iteration.</returns>
		public double Sum() {
			// Readings are allowed only between steps, so a value from a half-done step is never
			// seen.
			AssertState(0);
			return sum;
		}

		///<summary>
		/// Return the maximum flow rate at which contents can be inflowed.
		///</summary>
		///<returns>Max Inflow</returns>
		public double MaxInflow() {
			AssertState(0);
			return maxinflow;
		}

		///<summary>
		/// Return the flow rate at which contents are outflowed.
		///</summary>
		///<returns>Outflow.</returns>
		public double Outflow(){
			AssertState(0);
			return outflow;
		}

		///<summary>
		/// Return the flow rate at which the excess of contents overflows.
		///</summary>
		///<returns>Overflow.</returns>
		public double Overflow(){
			AssertState(0);
			return overflow;
		}

		///<summary>
		/// Return the flow rate at which the content decays.
		///</summary>
		///<returns>Leakage.</returns>
		public double LeakageFlow (){
			AssertState(0);
			return leakageflow;
		}

		///<summary>
		/// Init the conveyer at the given time.
		/// 
		/// <param name="init">The contents value at Time=<code>time</code>.</param>
		/// <param name="input">The input contents into the storage per time.</param>
		/// <param name="transitTime">The delay time of the contents in the storage.</param>
		/// <param name="decayRate">Decay rate of the content.</param>
		/// <param name="time">The modeling time.</param>
		/// <param name="dtime">The step of integration.</param>
		/// <param name="epsilonTime">The epsilon time.</param>
		///</summary>
		public void Init (double init, double input, double transitTime, double decayRate,
			double time, double dtime, double epsilonTime) {
			// Init is allowed only when idle, and it discards everything left from an earlier run.
			AssertState(0);
			chain.Clear();
			// The initial contents leave together once transitTime has passed after the start
			// time.
			chain.Inflow(init, transitTime + time);
			sum = init;
			// Init runs the same phases as a normal step, so every flow rate is set as soon as it
			// returns.
			SetState(1);
			Leak(decayRate, dtime);
			Outflow(time, dtime, epsilonTime);
			Inflow(input, dtime);
			Convey(transitTime, time, dtime);
			Commit();
		}

		///<summary>
		/// Init <code>Conveyer</code> with given parameters
		/// 
		/// <param name="init">The contents value at Time=<code>time</code>.</param>
		/// <param name="input">The input contents into the storage per time.</param>
		/// <param name="transitTime">The delay time of the contents in the storage.</param>
		/// <param name="decayRate">Decay rate of the content.</param>
		/// <param name="time">The modeling time.</param>
		/// <param name="dtime">The step of integration.</param>
		/// <param name="epsilonTime">The epsilon time.</param>
		///</summary>
		public void Init (double init, double[] input, double transitTime, double decayRate,
			double time, double dtime, double epsilonTime) {
			AssertState(0);
			chain.Clear();
			chain.Inflow(init, transitTime + time);
			sum = init;
			SetState(1);
			Leak(decayRate, dtime);
			Outflow(time, dtime, epsilonTime);
			Inflow(input, dtime);
			Convey(transitTime, time, dtime);
			Commit();
		}

		///<summary>
		/// Iterate the data in conveyer with step dtime.
		/// <param name="input">The input contents into the storage per time.</param>
		/// <param name="transitTime">The delay time of the contents in the storage.</param>
		/// <param name="decayRate">Decay rate of the content.</param>
		/// <param name="time">The modeling time.</param>
		/// <param name="dtime">The step of integration.</param>
		/// <param name="epsilonTime">The epsilon time.</param>
		///</summary>
		public void Iterate (double input, double transitTime, double decayRate,
			double time, double dtime, double epsilonTime) {
			AssertState(0);
			// The phase order matters: leaking comes before outflow, and the capacity check in
			// Convey uses the contents left after both.
			Begin(time, epsilonTime);
			Leak(decayRate, dtime);
			Outflow(time, dtime, epsilonTime);
			Inflow(input, dtime);
			Convey(transitTime, time, dtime);
			Commit(); 
		}

		///<summary>
		/// Iterate the data in conveyer with step dtime.
		/// <param name="input">The input contents into the storage per time.</param>
		/// <param name="transitTime">The delay time of the contents in the storage.</param>
		/// <param name="decayRate">Decay rate of the content.</param>
		/// <param name="time">The modeling time.</param>
		/// <param name="dtime">The step of integration.</param>
		/// <param name="epsilonTime">The epsilon time.</param>
		///</summary>
		public void Iterate (double[] input, double transitTime, double decayRate,
			double time, double dtime, double epsilonTime) {
			AssertState(0);
			Begin(time, epsilonTime);
			Leak(decayRate, dtime);
			Outflow(time, dtime, epsilonTime);
			Inflow(input, dtime);
			Convey(transitTime, time, dtime);
			Commit(); 
		}

		///<summary>
		/// Start the new row with given time.
		/// <param name="time">The modeling time.</param>
		/// <param name="epsilonTime">The epsilon time.</param>
		///</summary>
		private void Begin(double time, double epsilonTime) {
			AssertState(0);
			SetState(1);
		}

		///<summary>
		/// Leak the content with dtime.
		/// <param name="decayRate">Decay rate of the content.</param>
		/// <param name="dtime">The step of integration.</param>
		///</summary>
		private void Leak(double decayRate, double dtime) {
			AssertState(1);
			// A negative decay rate skips leaking, so the leakage flow is then zero.
			if (decayRate >= 0.0)
				chain.Leak(decayRate, dtime);

			sumAfterLeak = chain.Sum();
			// For example, sum 10 and 9.5 after leaking with dtime 0.5 gives a leakage flow of 1.
			leakageflow = (sum - sumAfterLeak) / dtime;
			SetState (2);
		}

		///<summary>
		/// Outflow the content at given time.
		/// <param name="time">The modeling time.</param>
		/// <param name="dtime">The step time.</param>
		/// <param name="epsilonTime">The epsilon time.</param>
		///</summary>
		private void Outflow(double time, double dtime, double epsilonTime) {
			AssertState(2);
			if (chain.IsEmpty) {
				outflowVolume = 0.0;
				outflow = 0;
			} else {
				// The epsilon shift lets portions due at the current time leave despite small
				// rounding errors.
				outflowVolume = chain.Outflow(time + epsilonTime);
				outflow = outflowVolume / dtime;
			}
			SetState(3);
		}

		///<summary>
		/// Inflow the content until capacity is exceeded.
		/// <param name="input">The input contents into the storage per time.</param>
		/// <param name="dtime">The step time.</param>
		///</summary>
		private void Inflow(double input, double dtime) {
			AssertState(3);
			// The input is a rate, so it is turned into a volume for one step.
			inflowVolumeCandidate = input * dtime;
			SetState(4);
		}

		///<summary>
		/// Inflow the content until capacity is exceeded.
		/// <param name="input">The input contents into the storage per time.</param>
		/// <param name="dtime">The step time.</param>
		///</summary>
		private void Inflow(double[] input, double dtime) {
			AssertState(3);
			inflowVolumeCandidate = 0;
			// With several inputs the volumes are added; an empty array gives zero inflow.
			for (int i = 0; i < input.Length; i++) {
				inflowVolumeCandidate += input[i] * dtime;
			}
			SetState(4);
		}

		///<summary>
		/// Convey the content according to transitTime. 
		/// <param name="transitTime">The delay time of the contents in the storage.</param>
		/// <param name="time">The modeling time.</param>
		/// <param name="dtime">The step time.</param>
		///</summary>
		private void Convey (double transitTime, double time, double dtime) {
			AssertState(4);
			// Room left after leak and outflow: capacity 10, 9 left after leak, 3 out gives room
			// for 4.
			maxinflowVolume = capacity - (sumAfterLeak - outflowVolume);
			maxinflow = maxinflowVolume / dtime;
			// Room is clamped at zero so a stock already over capacity never gets a negative
			// inflow; the rest is reported as overflow.
			inflowVolume = Math.Min(inflowVolumeCandidate, Math.Max(0.0, maxinflowVolume));
			inflow = inflowVolume / dtime;
			overflow = (inflowVolumeCandidate - inflowVolume) / dtime;
			// New contents leave after the current transitTime has passed, so each portion may
			// have its own delay.
			chain.Inflow(inflowVolume, transitTime + time);
			SetState(5);
		}

		///<summary>
		/// Finalize modifications in the conveyer.
		///</summary>
		private void Commit() {
			AssertState(5);
			// The stored sum is refreshed only here, at the end of the step.
			sum = chain.Sum();
			SetState(0);
		}

		///<summary>
		/// Assert the state of the conveyer.
		/// <param name="value">State value.</param>
		///</summary>
		private void AssertState(int value) {
			if (state != value)
				throw new InvalidOperationException();
		}

		///<summary>
		/// Set State value of conveyer.
		/// <param name="value">State value.</param>
		///</summary>
		private void SetState(int value) {
			state = value;
		}
	}
}
