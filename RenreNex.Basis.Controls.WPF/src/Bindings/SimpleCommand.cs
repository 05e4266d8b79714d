/*
 * Exposes the session's run-simulation operation as an ICommand: Execute ignores its parameter,
 * CanExecute asks CanRunSimulation, and CanExecuteChanged subscriptions go straight to the
 * session, so no handler list is kept here.
 */
using System;
using System.Windows.Input;
using App.Layout;

namespace Bindings
{
	public class SimpleCommand : ICommand
	{
		private IProjectSession control;
		
		public SimpleCommand(IProjectSession control) {
			this.control = control;
		}
		
		public void Execute(object parameter) {
			control.RunSimulation();
		}

		public bool CanExecute(object parameter) {
			return control.CanRunSimulation();
		}
		
		public event EventHandler CanExecuteChanged  {
			add { control.AddCanRunSimulationChanged(value); }
            remove { control.RemoveCanRunSimulationChanged(value); }
        }
	}
}
