/*
 * Event arguments that carry an action to run against a ProjectPopup, exposed read-only through
 * ProjectAction.
 */
using System;

namespace App.Tree;

public class ProjectPopupEventArgs : System.EventArgs
{
    private Action<RenreNex.UI.Projects.ProjectPopup> process;
    public ProjectPopupEventArgs(Action<RenreNex.UI.Projects.ProjectPopup> process)
    {
        this.process = process;
    }
    public Action<RenreNex.UI.Projects.ProjectPopup> ProjectAction => process;
}
