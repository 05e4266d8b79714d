namespace RenreNex.Lang.Simulations.Stocks
{
	///<summary>
	/// Specified the conveyer.
	///</summary>
	public interface Conveyer
	{
		///<summary>
		/// The maximum capacity of the storage. The value cannot be negative.
		///</summary>
		double Capacity {
			get;
		}
		///<summary>
		/// Return the current content sum of the conveyer.
		///</summary>
		///<returns>Current content sum.</returns>
		double Sum();
		///<summary>
		/// Return the flow rate at which contents are outflowed.
		///</summary>
		///<returns>Outflow rate.</returns>
		double Outflow();
		///<summary>
		/// Return the flow rate at which the excess of contents overflows.
		///</summary>
		///<returns>Overflow rate.</returns>
		double Overflow();
		///<summary>
		/// Return the maximum flow rate at which contents can be inflowed.
		///</summary>
		///<returns>Maximum inflow rate.</returns>
		double MaxInflow();
		///<summary>
		/// Return the flow rate at which the content decays.
		///</summary>
		///<returns>Leakage flow.</returns>
		double LeakageFlow();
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
		void Init(double init, double input, double transitTime, double decayRate, double time, double dtime, double epsilonTime);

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
		void Init(double init, double[] input, double transitTime, double decayRate, double time, double dtime, double epsilonTime);

		///<summary>
		/// Iterate the data in conveyer with step dtime.
		/// <param name="input">The input contents into the storage per time.</param>
		/// <param name="transitTime">The delay time of the contents in the storage.</param>
		/// <param name="decayRate">Decay rate of the content.</param>
		/// <param name="time">The modeling time.</param>
		/// <param name="dtime">The step of integration.</param>
		/// <param name="epsilonTime">The epsilon time.</param>
		///</summary>
		void Iterate(double input, double transitTime, double decayRate, double time, double dtime, double epsilonTime);
		///<summary>
		/// Iterate the data in conveyer with step dtime.
		/// <param name="input">The input contents into the storage per time.</param>
		/// <param name="transitTime">The delay time of the contents in the storage.</param>
		/// <param name="decayRate">Decay rate of the content.</param>
		/// <param name="time">The modeling time.</param>
		/// <param name="dtime">The step of integration.</param>
		/// <param name="epsilonTime">The epsilon time.</param>
		///</summary>
		void Iterate(double[] input, double transitTime, double decayRate, double time, double dtime, double epsilonTime);
	}
}
