using System;

namespace App.Selection
{
	public partial class ControlAdapter
	{
		/// <summary>
		/// Represents the "Save" command
		/// </summary>
		private class SaveProjectCommand : System.Windows.Input.ICommand
		{
			/// <summary>
			/// The associated tab page
			/// </summary>
			private ControlAdapter page;

			/// <summary>
			/// The event
			/// </summary>
			private EventHandler canExecuteChanged;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			/// <param name="page">The associated tab page</param>
			public SaveProjectCommand(ControlAdapter page)
			{
				// Initialize the members
				this.page = page;

				// Initialize the events
				this.page.CanSaveChanged += this.OnAvailabilityChanged;
			}

			/// <summary>
			/// Occurs when the status of availability has been changed
			/// </summary>
			public event EventHandler CanExecuteChanged
			{
				add
				{
					this.canExecuteChanged += value;
				}
				remove
				{
					this.canExecuteChanged -= value;
				}
			}

			/// <summary>
			/// Checks whether the command can be executed
			/// </summary>
			/// <param name="argument">The argument</param>
			/// <returns>True if the command can be executed</returns>
			public bool CanExecute(object argument)
			{
				// The argument is ignored. This mirrors CanSave, which is false with no selected
				// page, when the page disallows saving, or while notifications are suspended.
				return this.page.CanSave;
			}

			/// <summary>
			/// Executes the command
			/// </summary>
			/// <param name="argument">The argument</param>
			public void Execute(object argument)
			{
				// The adapter forwards to the selected page and throws when nothing is selected.
				// CanExecute guards this only for callers that check it first.
				this.page.Save();
			}

			/// <summary>
			/// Occurs when the availability becomes changed
			/// </summary>
			private void OnAvailabilityChanged(object sender, EventArgs args)
			{
				// The adapter's CanSaveChanged is re-raised with the command as sender, so bound
				// controls query CanExecute again.
				this.canExecuteChanged?.Invoke(this, args);
			}
		}
	}
}
