using System;

namespace App.Selection
{
	public partial class ControlAdapter
	{
		/// <summary>
		/// Represents the "SaveAll" command
		/// </summary>
		private class SaveAllCommand : System.Windows.Input.ICommand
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
			public SaveAllCommand(ControlAdapter page)
			{
				// Initialize the members
				this.page = page;

				// Initialize the events
				this.page.CanSaveAllChanged += this.OnAvailabilityChanged;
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
				// The argument is ignored. Availability comes from the selected page's CanSaveAll,
				// and it is false with no selection or while notifications are suspended.
				return this.page.CanSaveAll;
			}

			/// <summary>
			/// Executes the command
			/// </summary>
			/// <param name="argument">The argument</param>
			public void Execute(object argument)
			{
				// This goes through the selected page, even though it covers all pages. It throws
				// when nothing is selected.
				this.page.SaveAll();
			}

			/// <summary>
			/// Occurs when the availability becomes changed
			/// </summary>
			private void OnAvailabilityChanged(object sender, EventArgs args)
			{
				// The adapter's CanSaveAllChanged is re-raised with the command as sender. That
				// event also fires on suspend and resume while the flag is cached as true.
				this.canExecuteChanged?.Invoke(this, args);
			}
		}
	}
}
