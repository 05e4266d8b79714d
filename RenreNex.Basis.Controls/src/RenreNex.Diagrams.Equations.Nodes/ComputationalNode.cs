/*
 * An equation node that follows its model and the model's variable group. Attaching a model
 * subscribes it to the model's key changes and to the group's changed, removed, added and reset
 * events; these subscriptions are dropped before the model is detached. A key change pushes a new
 * name-and-scope key to each index that exists. The other events update state, links or both, but
 * only while the node is active. Detaching the node or its model resets the state.
 */
using System;
using System.Resources;
using App.Diagrams.Descriptors;
using App.Diagrams.Nodes;

namespace RenreNex.Diagrams.Equations.Nodes
{
	/// <summary>
	/// Represents an equation node that follows the variables of its model.
	/// </summary>
	public abstract partial class ComputationalNode : EventedElement
	{
		private static readonly string duplicatedNamesMessage;

		private static readonly string mismatchedNamesMessage;

		private static readonly string mismatchedTargetsMessage;

		private static readonly string undefinedVariableMessage;

		private static readonly string mistakenVariableMessage;

		private static readonly string unresolvedVariableMessage;

		private static readonly string disconnectedVariableMessage;

		private bool attached;

		static ComputationalNode ()
		{
			// The messages are loaded once per type from the resources named after this class, and
			// a missing key gives null.
			ResourceManager resources = new ResourceManager (typeof (ComputationalNode));
			duplicatedNamesMessage = resources.GetString ("duplicatedNames");
			mismatchedNamesMessage = resources.GetString ("mismatchedNames");
			mismatchedTargetsMessage = resources.GetString ("mismatchedTargets");
			undefinedVariableMessage = resources.GetString ("undefinedVariable");
			mistakenVariableMessage = resources.GetString ("mistakenVariable");
			unresolvedVariableMessage = resources.GetString ("unresolvedVariable");
			disconnectedVariableMessage = resources.GetString ("disconnectedVariable");
		}

		public ComputationalNode (string name) : base (name)
		{
		}

		private bool IsUndefined {
			get {
				return !GetStatus ().IsDefined;
			}
		}

		private bool IsUnresolved {
			get {
				// Unresolved means defined and connected but not resolved, so it never holds at
				// the same time as IsDisconnected, which requires no connection.
				return !IsUndefined && GetStatus ().IsConnected && !GetStatus ().IsResolved;
			}
		}

		private bool IsDisconnected {
			get {
				return !IsUndefined && !GetStatus ().IsConnected;
			}
		}

		private bool HasIssues {
			get {
				return !IsUndefined && GetIssues () != 0;
			}
		}

		private void Model_KeyChanged (object sender, EventArgs e)
		{
			// Each existing index gets its own newly built key, so no two indexes share one key
			// object.
			if (primaryIndex != null) {
				primaryIndex.Update (CreateModelKey ());
			}
			if (secondaryIndex != null) {
				secondaryIndex.Update (CreateModelKey ());
			}
			if (tertiaryIndex != null) {
				tertiaryIndex.Update (CreateModelKey ());
			}
			if (quaternaryIndex != null) {
				quaternaryIndex.Update (CreateModelKey ());
			}
		}

		private void Variables_Changed (object sender, EventArgs e)
		{
			if (IsActive) {
				UpdateState ();
			}
		}

		private void Variables_Removed (object sender, EventArgs e)
		{
			if (IsActive) {
				UpdateState ();
			}
		}

		private void Variables_Added (object sender, EventArgs e)
		{
			// An addition updates both state and links, while a change or a removal updates state
			// only.
			if (IsActive) {
				RefreshCore ();
			}
		}

		private void Variables_Reset (object sender, EventArgs e)
		{
			// When the node is inactive, a reset still clears the state instead of being ignored.
			if (IsActive) {
				RefreshCore ();
			} else {
				ResetState ();
			}
		}

		protected override void OnUpdated (EventArgs e)
		{
			base.OnUpdated (e);
			if (IsActive) {
				UpdateLinks ();
			}
		}

		protected override void OnFailed (EventArgs e)
		{
			base.OnFailed (e);
			if (IsActive) {
				UpdateState ();
			}
		}

		private bool IsActive {
			get {
				// All three conditions must hold, and GetStatus is reached only after the attached
				// and model checks pass.
				return attached && GetModel () != null && GetStatus ().IsReady;
			}
		}

		public override void OnDetached (EventArgs e)
		{
			base.OnDetached (e);
			attached = false;
			ResetState ();
		}

		public override void OnAttached (EventArgs e)
		{
			base.OnAttached (e);
			// The flag is set before the check because IsActive reads it.
			attached = true;
			if (IsActive) {
				RefreshCore ();
			}
		}

		protected void Refresh ()
		{
			if (IsActive) {
				RefreshCore ();
			}
		}

		private void RefreshCore ()
		{
			UpdateState ();
			UpdateLinks ();
		}

		protected override void OnModelAttached (EventArgs e)
		{
			base.OnModelAttached (e);
			if (GetModel () != null) {
				// Removal later works with new delegates, because delegates to the same method on
				// the same instance compare equal.
				GetModel ().AddKeyChanged (new EventHandler (Model_KeyChanged));
				GetModel ().GetVariables ().AddChanged (new EventHandler (Variables_Changed));
				GetModel ().GetVariables ().AddRemoved (new EventHandler (Variables_Removed));
				GetModel ().GetVariables ().AddAdded (new EventHandler (Variables_Added));
				GetModel ().GetVariables ().AddReset (new EventHandler (Variables_Reset));
			}
		}

		protected override void OnModelDetaching (EventArgs e)
		{
			if (GetModel () != null) {
				GetModel ().RemoveKeyChanged (new EventHandler (Model_KeyChanged));
				GetModel ().GetVariables ().RemoveChanged (new EventHandler (Variables_Changed));
				GetModel ().GetVariables ().RemoveRemoved (new EventHandler (Variables_Removed));
				GetModel ().GetVariables ().RemoveAdded (new EventHandler (Variables_Added));
				GetModel ().GetVariables ().RemoveReset (new EventHandler (Variables_Reset));
			}
			// The state is reset before the base detach step runs.
			ResetState ();
			base.OnModelDetaching (e);
		}

		protected virtual string GetErrorMessage ()
		{
			// With no exception recorded the variable is reported as undefined; with one, it is
			// reported as mistaken.
			if (GetException () == null) {
				return undefinedVariableMessage;
			}
			return mistakenVariableMessage;
		}

		private IComparable CreateModelKey ()
		{
			// The key pairs the model's name with its scope, so either a rename or a change of
			// scope changes the key.
			return new ModelKey (GetModel ().Name, GetModel ().Scope);
		}
	}
}
