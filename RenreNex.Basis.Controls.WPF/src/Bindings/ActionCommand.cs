/*
 * Exposes the session's stop-simulation operation as an ICommand: Execute ignores its parameter,
 * CanExecute asks CanStopSimulation, and CanExecuteChanged subscriptions go straight to the
 * session, so no handler list is kept here.
 */
using System;
using System.Windows.Input;
using App.Layout;

namespace Bindings
{
	public class ActionCommand : ICommand
	{
		private IProjectSession control;
		
		public ActionCommand(IProjectSession control) {
			this.control = control;
		}
		
		public void Execute(object parameter) {
			control.StopSimulation();
		}

		public bool CanExecute(object parameter) {
			return control.CanStopSimulation();
		}
		
		public event EventHandler CanExecuteChanged  {
			add { control.AddCanStopSimulationChanged(value); }
            remove { control.RemoveCanStopSimulationChanged(value); }
        }
	}
}
