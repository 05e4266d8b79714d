using System;

using App.Core2;
using Nodes;
using App.Events;

namespace App.Core2 {
	public class ValueChangedHandler {
		public ValueChangedHandler() {
		}
	}

	/// <summary>
	/// Event data carrying a single Direction value.
	/// </summary>
	public class ValueEventArgs: EventArgs {
		
		private Direction value;

		public Direction Value() {
			return this.value;
		}

		public ValueEventArgs(Direction value) {
			this.value = value;
		}
	}
}
