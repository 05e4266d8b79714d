/*
 * Event arguments that carry one Direction, set when they are made and read back through Value().
 */
using System;

using App.TreeNodes;
using Nodes;
using App.Events;

namespace App.TreeNodes {
	public class ValueChangedHandler {
		public ValueChangedHandler() {
		}
	}

	public class ValueEventArgs: EventArgs {
		
		/// <summary>
		/// Only the constructor sets this field, so the value stays the same for the life of the
		/// arguments.
		/// </summary>
		private Direction value;

		public Direction Value() {
			return this.value;
		}

		public ValueEventArgs(Direction value) {
			this.value = value;
		}
	}
}
