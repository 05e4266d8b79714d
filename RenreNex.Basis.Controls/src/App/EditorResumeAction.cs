/*
 * An undoable action that lets the base selection undo or redo run first, then hides the wrapped
 * notifiable on undo and shows it again on redo.
 */
using Modifications;

namespace App;

public class EditorResumeAction (INotifiable inner) : SelectionBase
{
    protected readonly INotifiable inner = inner;

    public INotifiable Inner => this.inner;

    public override void Undo ()
    {
        base.Undo();
        this.inner.Hide();
    }

    public override void Redo()
    {
        base.Redo();
        this.inner.Show();
    }

    public override string ToString ()
    {
        return "Resume the project editor modification";
    }
}
