using System.Collections;
using Avalonia.Controls;

using App.Diagrams.Descriptors;

namespace RenreNex.UI.Parameters
{
	public partial class ParameterEditBox
	{
		/// <summary>
		/// A variable can be selected once.
		/// </summary>
		private bool canMakeInVariable(EquationModel variable)
		{
			if (variable == null || selectedVarsSource == null)
			{
				return false;
			}
			foreach (object entry in (IEnumerable)selectedVarsSource)
			{
				if (entry == variable)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The available variable selected joins the selected ones, last, and is selected there.
		/// </summary>
		private void MoveVariableIn()
		{
			EquationModel variable = availableVarsSource.GetVariable(availableVarsListBox.SelectedItem as TreeViewItem);
			if (canMakeInVariable(variable))
			{
				selectedVarsSource.Add(variable);
				selectedVarsListBox.SelectItemAt(selectedVarsSource.Count - 1);
				UpdateInButton();
			}
		}
	}
}
