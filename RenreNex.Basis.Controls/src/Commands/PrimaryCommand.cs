using System;
using System.Windows.Input;
using Modifications;
namespace Commands
{
  ///<summary>
  /// A command that runs the primary action of the project editor.
  ///</summary>
  public class PrimaryCommand : ICommand
  {
    /// <summary>
    /// The editor is required, since every member dereferences it without a null check.
    /// </summary>
    private ProjectEditor editor;
    ///<summary>
    /// Constructs a command for the specified editor.
    ///</summary>
    public PrimaryCommand(ProjectEditor editor)
    {
      this.editor = editor;
    }

    ///<summary>
    /// Execute the command.
    ///</summary>
    public void Execute(object parameter)
    {
      // The parameter is ignored and all work goes to the editor.
      this.editor.ExecutePrimary();
    }

    ///<summary>
    /// Return True if the command can be executed.
    ///</summary>
    public bool CanExecute(object parameter)
    {
      return this.editor.CanExecutePrimary();
    }

    ///<summary>
    /// Raised when the ability to execute the command changes.
    ///</summary>
    public event EventHandler CanExecuteChanged
    {
      add
      {
        // Subscriptions are forwarded to the editor's event, so handlers stay attached as long as
        // the editor holds them.
        this.editor.PrimaryStateChanged += value;
      }
      remove
      {
        this.editor.PrimaryStateChanged -= value;
      }
    }
  }
}
