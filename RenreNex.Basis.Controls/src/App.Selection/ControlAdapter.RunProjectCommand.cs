using System;

namespace App.Selection
{
	public partial class ControlAdapter
	{
		/// <summary>
		/// Represents the "Run" command
		/// </summary>
		private class RunProjectCommand : System.Windows.Input.ICommand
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
			public RunProjectCommand(ControlAdapter page)
			{
				// Initialize the members
				this.page = page;
				
				// Initialize the events
				this.page.CanRunChanged += this.OnAvailabilityChanged;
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
				// The argument is ignored. This mirrors CanRun, which is false with no selected
				// page, when the page disallows running, or while notifications are suspended.
				return this.page.CanRun;
			}
			
			/// <summary>
			/// Executes the command
			/// </summary>
			/// <param name="argument">The argument</param>
			public void Execute(object argument)
			{
				// The adapter forwards to the selected page and throws when nothing is selected.
				// CanExecute guards this only for callers that check it first.
				this.page.Run();
			}
			
			/// <summary>
			/// Occurs when the availability becomes changed
			/// </summary>
			private void OnAvailabilityChanged(object sender, EventArgs args)
			{
				// The adapter's CanRunChanged is re-raised with the command as sender. That event
				// also fires on suspend and resume while running is cached as allowed.
				this.canExecuteChanged?.Invoke(this, args);
			}
		}
	}
}
