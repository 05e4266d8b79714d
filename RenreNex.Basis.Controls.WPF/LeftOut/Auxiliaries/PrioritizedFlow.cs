using Abstractions;
using SfmElements;
using Contracts;

namespace Auxiliaries {
	/// <summary>
	/// Represents a flow that checks its prioritization and specialization.
	/// </summary>
	public abstract partial class PrioritizedFlow :
		FlowElement {

		private readonly FlowAdapter adapter;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected PrioritizedFlow (
			string name)
			: base (name) {

			adapter = new FlowAdapter (this);
		}

		/// <summary>
		/// Checks the prioritization and specialization when the stock has been changed.
		/// </summary>
		protected override void OnStockChanged (
			Weighting weighting) {

			// The base handler runs first so the stock's own state is settled before the flow is
			// checked.
			base.OnStockChanged (weighting);

			// Only the initial weighting triggers the check; any other weighting leaves
			// prioritization and specialization untouched.
			if (weighting == Weighting.Initial) {

				// Both branches run the same two steps; an active flow also reports a status
				// message before them and refreshes its view after them.
				if (IsActive ()) {

					ShowStatus ("Check the flow prioritization and specialization", true);
					// Prioritizing on the source side comes before specializing on the target
					// side, so handlers of the prioritized event run before those of the
					// specialized event.
					adapter.PrioritizeStep (Permissions.Source);
					adapter.SpecializeStep (Permissions.Target);
					RefreshView ();
				} else {

					adapter.PrioritizeStep (Permissions.Source);
					adapter.SpecializeStep (Permissions.Target);
				}
			}
		}

		/// <summary>
		/// Gets the flow index.
		/// </summary>
		public IDocumentIndex GetFlowIndex () {

			// The adapter itself is handed out as the index, so callers see the same object that
			// performs the checks.
			return adapter;
		}

		/// <summary>
		/// Rises the event when the flow is being prioritized.
		/// </summary>
		protected virtual void OnPrioritizing (
			Permissions permission) {
		}

		/// <summary>
		/// Rises the event when the flow is being specialized.
		/// </summary>
		protected virtual void OnSpecializing (
			Permissions permission) {
		}

		/// <summary>
		/// Rises the event when the flow has been prioritized.
		/// </summary>
		protected virtual void OnPrioritized (
			Permissions permission) {
		}

		/// <summary>
		/// Rises the event when the flow has been specialized.
		/// </summary>
		protected virtual void OnSpecialized (
			Permissions permission) {
		}

		/// <summary>
		/// The flow connector.
		/// </summary>
		private class FlowAdapter :
			FlowConnector {

			/// <summary>
			/// The owner is needed to read its settings, its active state and its forwarding flag.
			/// </summary>
			private readonly PrioritizedFlow owner;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public FlowAdapter (
				PrioritizedFlow owner) {

				this.owner = owner;
			}

			internal void IsLast (
				IRow row) {

				AttachElement (SideOf (row), row);
			}

			internal void IsFirst (
				IRow row) {

				AttachElement (OppositeSideOf (row), row);
			}

			internal void GetSuccessor (
				IRow row) {

				DetachElement (SideOf (row), row);
			}

			internal void GetPredecessor (
				IRow row) {

				DetachElement (OppositeSideOf (row), row);
			}

			public override bool IsPrioritizedOn (
				Mode mode) {

				if (mode == Mode.Priority) {
					// A flow kind of zero means the flow is not prioritized in priority mode;
					// every other mode defers to the base connector.
					return (owner.GetSettings ().GetFlowKind () != 0);
				}

				return base.IsPrioritizedOn (mode);
			}

			public override bool IsSpecializedOn (
				Mode mode) {

				if (mode == Mode.Specialization) {
					// As for priority, a flow kind of zero means the flow is not specialized in
					// specialization mode.
					return (owner.GetSettings ().GetFlowKind () != 0);
				}

				return base.IsSpecializedOn (mode);
			}

			protected override Density GetKindForSide (
				Mode mode) {

				if (mode == Mode.Specialization) {
					// In specialization mode the side receives the first density level not yet
					// used by the existing rows.
					return FindFreeDensity (base.GetProperty (Mode.Specialization));
				}

				return base.GetKindForSide (mode);
			}

			protected override bool IsEnabled () {

				// The adapter is enabled exactly while its owning flow is active.
				return owner.IsActive ();
			}

			protected override void OnStatusMessage (
				string message,
				bool isError) {

				// Status messages reach the owner only while event forwarding is on; the base
				// handler always runs.
				if (owner.forwardEvents) {
					owner.ShowStatus (message, isError);
				}

				base.OnStatusMessage (message, isError);
			}

			protected override void OnRefresh () {

				// The base refresh runs before the owner view is refreshed, so the owner sees the
				// updated state.
				base.OnRefresh ();

				if (owner.forwardEvents) {
					owner.RefreshView ();
				}
			}

			protected override void OnConnecting (
				Permissions permission) {

				base.OnConnecting (permission);

				if (owner.forwardEvents) {
					// The connecting notification is forwarded to the owner as prioritizing.
					owner.OnPrioritizing (permission);
				}
			}

			protected override void OnDisconnecting (
				Permissions permission) {

				base.OnDisconnecting (permission);

				if (owner.forwardEvents) {
					// The disconnecting notification is forwarded to the owner as specializing.
					owner.OnSpecializing (permission);
				}
			}

			protected override void OnConnected (
				Permissions permission) {

				base.OnConnected (permission);

				if (owner.forwardEvents) {
					// The connected notification is forwarded to the owner as prioritized.
					owner.OnPrioritized (permission);
				}
			}

			protected override void OnDisconnected (
				Permissions permission) {

				base.OnDisconnected (permission);

				if (owner.forwardEvents) {
					// The disconnected notification is forwarded to the owner as specialized.
					owner.OnSpecialized (permission);
				}
			}

			/// <summary>
			/// Rises the event for the specified side.
			/// </summary>
			internal void PrioritizeStep (
				Permissions permission) {

				// The step raises the connected notification directly, without performing a
				// connection.
				OnConnected (permission);
			}

			/// <summary>
			/// Rises the event for the specified side.
			/// </summary>
			internal void SpecializeStep (
				Permissions permission) {

				// The step raises the disconnected notification directly, without performing a
				// disconnection.
				OnDisconnected (permission);
			}

			/// <summary>
			/// Returns the first of Low, Medium and High that no row uses, or None when all three
			/// are taken. For example, rows with densities Low and High give Medium.
			/// </summary>
			private static Density FindFreeDensity (
				IRowCollection rows) {

				bool hasLow = false;
				bool hasHigh = false;
				bool hasMedium = false;
				int count = 0;

				// Each level is counted once, however many rows share it, so count never exceeds
				// three.
				foreach (IRow row in rows) {

					if (row.GetDensity () == Density.Low) {

						if (!hasLow) {
							hasLow = true;
							count++;
						}
					} else if (row.GetDensity () == Density.High) {

						if (!hasHigh) {
							hasHigh = true;
							count++;
						}
					} else if (row.GetDensity () == Density.Medium && !hasMedium) {

						hasMedium = true;
						count++;
					}

					// Once all three levels are seen, no remaining row can change the result.
					if (count == 3) {
						break;
					}
				}

				if (count == 3) {
					return Density.None;
				}

				if (!hasLow) {
					return Density.Low;
				}

				if (!hasMedium) {
					return Density.Medium;
				}

				if (!hasHigh) {
					return Density.High;
				}

				return Density.None;
			}
		}
	}
}
