/*
 * Reference-counts activation of a workspace and keeps the scope's visibility flag in step with
 * the shared document's removed entries. Activate and Deactivate move activeCount and refresh
 * selection state through Refresh. Only the transitions from 0 to 1 and from 1 to 0 touch the
 * document's tracker and raise Changed. UpdateVisibility reads the document from
 * ShellRoot.Instance, not from this scope's own workspace, and raises the visibility event only
 * when the flag actually flips.
 */
using System;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;

namespace Interaction
{
  public partial class ActivationScope : IDisposable
  {
    internal ParentDescriptor workspace;
    internal FSharpRef<ActivationScope> selfRef;
    /// <summary>
    /// Number of Activate calls not yet matched by Deactivate; IsActive is true while it is not
    /// zero.
    /// </summary>
    internal int activeCount;
    internal bool ready;
    internal bool pending;
    internal bool visibleState;
    internal bool busy;
    internal bool dirty;
    internal FSharpEvent<EventHandler, EventArgs> changedEvent;
    internal FSharpEvent<EventHandler, EventArgs> openingEvent;
    internal FSharpEvent<EventHandler, EventArgs> closingEvent;
    internal FSharpEvent<EventHandler, EventArgs> visibilityChangedEvent;
    internal FSharpEvent<EventHandler, EventArgs> startedEvent;
    internal FSharpEvent<EventHandler, EventArgs> stoppedEvent;
    internal ICommand openCommand;
    internal ICommand closeCommand;
    internal ICommand saveCommand;
    internal ICommand copyCommand;
    internal ICommand pasteCommand;
    internal IDisposable subscription;

    public bool IsActive
    {
      get { return this.activeCount != 0; }
    }

    public IEvent<EventHandler, EventArgs> Changed
    {
      get { return changedEvent.Publish; }
    }

    public void Refresh()
    {
      var document = this.workspace.Document();

      if (document != null)
        {
          var current = document.Value;
          this.A(current.Selection());
          this.A(current.RemovedEntries(), current.Selection());
        }

      this.UpdateVisibility();
    }

    public ICommand OpenCommand
    {
      get { return openCommand; }
    }

    public ICommand CloseCommand
    {
      get { return closeCommand; }
    }

    public ICommand SaveCommand
    {
      get { return saveCommand; }
    }

    public ICommand CopyCommand
    {
      get { return copyCommand; }
    }

    public ICommand PasteCommand
    {
      get { return pasteCommand; }
    }

    /// <summary>
    /// Example: two Activate calls move the count from 0 to 1, which starts the tracker and raises
    /// Changed, then from 1 to 2, which only refreshes. The count is raised before Refresh, so
    /// UpdateVisibility already sees the scope as active.
    /// </summary>
    public void Activate()
    {
      bool first = this.activeCount == 0;
      this.activeCount = 1 + this.activeCount;
      this.Refresh();

      if (first)
        {
          var document = this.workspace.Document();

          if (document != null)
            {
              var tracker = document.Value.Tracker() as Trackers.Tracker;

              if (tracker != null)
                {
                  tracker.ab();
                  tracker.aC();
                }
            }

          this.changedEvent.Trigger(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Each call must pair with an earlier Activate. Only the step that brings the count back to
    /// zero stops the tracker and raises Changed.
    /// </summary>
    public void Deactivate()
    {
      this.activeCount = this.activeCount - 1;
      bool last = this.activeCount == 0;
      this.Refresh();

      if (last)
        {
          var document = this.workspace.Document();

          if (document != null)
            {
              var tracker = document.Value.Tracker() as Trackers.Tracker;

              if (tracker != null)
                {
                  tracker.ac();
                  tracker.aD();
                }
            }

          this.changedEvent.Trigger(this, EventArgs.Empty);
        }
    }

    void IDisposable.Dispose()
    {
      this.subscription.Dispose();
    }

    internal void UpdateVisibility()
    {
      var document = ShellRoot.Instance.workspace.Document();

      if (document != null)
        {
          var current = document.Value;
          // Visible only when the document holds removed entries and no activation is outstanding.
          // With zero removed entries it is false whatever the count.
          bool visible = current.RemovedEntries().Count() > 0 ? this.activeCount == 0 : false;

          if (this.visibleState != visible)
            {
              // Flipping is the same as assigning here, since this branch runs only when the flag
              // differs from the new value.
              this.visibleState = !this.visibleState;
              this.visibilityChangedEvent.Trigger(this.selfRef.contents, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// OptionModule.GetValue throws when the workspace has no document, so Commit and Reset need
    /// one to be loaded.
    /// </summary>
    internal void Commit()
    {
      var document = OptionModule.GetValue(this.workspace.Document());
      document.Selection().RemoveFromDocument();
    }

    internal void Reset()
    {
      var document = OptionModule.GetValue(this.workspace.Document());
      document.RemovedEntries().RestoreToDocument();
    }
  }
}
