using System;
using App.Diagrams.Descriptors;

namespace RenreNex.Diagrams.Equations.Nodes
{
	public abstract partial class ComputationalNode
	{
		/// <summary>
		/// The entries the node is known by in the variables of its model: its key among them.
		/// </summary>
		private ParameterGroup.Entry primaryIndex;
		private ParameterGroup.Entry secondaryIndex;
		private ParameterGroup.Entry tertiaryIndex;
		private ParameterGroup.Entry quaternaryIndex;

		private string message;

		/// <summary>
		/// The error of the variable, or null: undefined (or mistaken), a name that other
		/// variables have, a variable it names that is not there, or one not linked to it.
		/// </summary>
		public string GetMessage ()
		{
			return message;
		}

		private void SetMessage (string value)
		{
			if (message != value) {
				message = value;
				OnChanged (EventArgs.Empty);
			}
		}

		private void UpdateState ()
		{
			SetIssues (primaryIndex == null ? 0 : primaryIndex.CountOthers ());
			if (IsUndefined) {
				SetMessage (GetErrorMessage ());
			} else if (HasIssues) {
				SetMessage (duplicatedNamesMessage);
			} else if (IsUnresolved) {
				SetMessage (unresolvedVariableMessage);
			} else if (IsDisconnected) {
				SetMessage (disconnectedVariableMessage);
			} else {
				SetMessage (null);
			}
		}

		/// <summary>
		/// The node is known by its key in the variables of its model.
		/// </summary>
		private void UpdateLinks ()
		{
			if (primaryIndex == null && GetModel ().GetVariables () != null) {
				GetModel ().GetVariables ().Register (CreateModelKey (), ref primaryIndex);
			}
			UpdateState ();
		}

		private void ResetState ()
		{
			if (primaryIndex != null) {
				primaryIndex.Remove ();
				primaryIndex = null;
			}
			SetIssues (0);
			SetMessage (null);
		}
	}
}
