namespace RenreNex.Lang.Simulations.Stocks
{
	///<summary>
	/// Implements a storage on the basis of the doubly-linked list.
	///</summary>
	///<remarks>
	///The class is optimal for stores that have transit time much less than the simulation time. In all other cases
	///the array based chain storage is preferable. Please see also 
	///<a href="http://en.wikipedia.org/wiki/Linked_list"/>http://en.wikipedia.org/wiki/Linked_list</see>.
	///</remarks>
	public class LinkedConveyer : AbstractConveyer
	{
		/// <summary>
		/// One portion of contents together with the time at which it leaves the chain.
		/// </summary>
		private class Item {
			/// <summary> Value of item. </summary>
			public double Input;
			/// <summary> Time value. </summary>
			public double Time;
			/// <summary> Link to the next item. </summary>
			public Item Next;
			/// <summary> Link to the previous item. </summary>
			public Item Previous;
		}

		/// <summary>
		/// A list sorted by leaving time, earliest first, so outflow only has to take items from
		/// the head.
		/// </summary>
		private class Chain : AbstractConveyer.Chain {
			private Item first;
			private Item last;

			///<summary>
			/// Whether the chain is empty.
			///</summary>
			public bool IsEmpty {
				get  {
					return first == null;
				}
			}

			///<summary>
			/// Inflow the content.
			///</summary>
			///<param name="input">Input of inflow</param>
			///<param name="time">The Time of outflow.</param>
			public void Inflow(double input, double time) {
				Item last = this.last;
				// Walks back from the tail; since new portions mostly leave last, this loop is
				// usually short.
				while (last != null && last.Time > time)
					last = last.Previous;

				// Portions with the same leaving time are merged into one item.
				if (last != null && last.Time == time) {
					last.Input += input;
				} else {
					Item item = new Item();
					item.Input = input;
					item.Time = time;

					if (last != null) {
						if (last.Next != null)
							last.Next.Previous = item;
						item.Next = last.Next;
						item.Previous = last;
						last.Next = item;
						// The tail moves only when the new item is placed after the current tail.
						if (last == this.last)
							this.last = item;
					} else {
						if (first != null)
							first.Previous = item;
						item.Next = first;
						item.Previous = null;
						first = item;
						if (this.last == null)
							this.last = item;
					}
				}
			}

			///<summary>
			/// Outflow the content.
			///</summary>
			///<param name="time">The time.</param>
			/// <returns>Output of Outflow</returns>
			public double Outflow(double time) {
				double input = 0.0;
				// Takes every portion whose time has come; the bound is inclusive.
				while (first != null && first.Time <= time) {
					input += first.Input;
					if (first.Next != null) {
						first = first.Next;
						first.Previous = null;
					} else {
						// Taking the last item empties the chain, so both ends must be cleared
						// together.
						first = last = null;
					}
				}
				return input;
			}

			///<summary>
			/// Leak the content.
			///</summary>
			///<param name="decayRate">Rate of decay.</param>
			///<param name="dtime">Delta t.</param>
			public void Leak (double decayRate, double dtime) {
				Item cur = first;
				while (cur != null) {
					// Each portion shrinks by decayRate times dtime per step; with a product above
					// 1 it turns negative.
					cur.Input *= 1.0 - decayRate * dtime;
					cur = cur.Next;
				}
			}

			///<summary>
			/// Return the sum represented by the chain.
			///</summary>
			public double Sum() {
				double input = 0;
				Item cur = first;
				while (cur != null) {
					input += cur.Input;
					cur = cur.Next;
				}
				return input;
			}

			///<summary>
			/// Clear the chain.
			///</summary>
			public void Clear() {
				first = last = null;
			}
		}

		///<summary>
		/// Create a new instance of the <code>Conveyer</code> with the specified capacity.
		///</summary>
		protected override AbstractConveyer.Chain CreateChain (double capacity) {
			// The linked chain has no fixed size, so capacity is not passed on here.
			return new Chain ();
		}

		///<summary>Create a class with infinite capacity.</summary>
		public LinkedConveyer() { }

		///<summary>Create a class with the specified capacity.</summary>
		public LinkedConveyer (double capacity) : base(capacity) {}
	}
}
