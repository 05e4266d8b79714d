using System;
using System.Windows.Input;
using Documents;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Interaction
{
  public partial class ActivationScope
  {
    /// <summary>
    /// The commands of the scope act on the selection of the workspace's document: open and
    /// close the selected entries, take them out, put the taken entries back. Every change of the
    /// selection or of the taken entries refreshes their states.
    /// </summary>
    public ActivationScope(ParentDescriptor workspace)
    {
      this.workspace = workspace;
      this.selfRef = new FSharpRef<ActivationScope>(null);
      this.changedEvent = new FSharpEvent<EventHandler, EventArgs>();
      this.openingEvent = new FSharpEvent<EventHandler, EventArgs>();
      this.closingEvent = new FSharpEvent<EventHandler, EventArgs>();
      this.visibilityChangedEvent = new FSharpEvent<EventHandler, EventArgs>();
      this.startedEvent = new FSharpEvent<EventHandler, EventArgs>();
      this.stoppedEvent = new FSharpEvent<EventHandler, EventArgs>();
      this.openCommand = new InteractionHelpers.ExecuteCommandA { Command = this };
      this.closeCommand = new InteractionHelpers.ExecuteCommandB { Command = this };
      this.saveCommand = new InteractionHelpers.ExecuteCommandC { Command = this };
      this.copyCommand = new InteractionHelpers.ExecuteCommandD { Command = this };
      this.pasteCommand = new InteractionHelpers.ExecuteCommandE { Command = this };
      this.subscription = new DocumentSubscription(this);
      this.selfRef.contents = this;
      this.Refresh();
    }

    /// <summary>
    /// Open is possible while a selected entry is closed, Close while one is open.
    /// </summary>
    internal void A(EntrySet selection)
    {
      Document document = OptionModule.GetValue(this.workspace.Document());
      bool closedOne = false;
      bool openOne = false;
      foreach (EntryBase entry in selection)
        {
          if (document.OpenEntries().Contains(entry))
            {
              openOne = true;
            }
          else
            {
              closedOne = true;
            }
        }

      if (this.ready != closedOne)
        {
          this.ready = closedOne;
          this.openingEvent.Trigger(this, EventArgs.Empty);
        }

      if (this.pending != openOne)
        {
          this.pending = openOne;
          this.closingEvent.Trigger(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Commit is possible while entries are selected, Reset while taken entries are kept.
    /// </summary>
    internal void A(EntrySet removed, EntrySet selection)
    {
      bool selected = selection.Count() > 0;
      bool kept = removed.Count() > 0;
      if (this.busy != selected)
        {
          this.busy = selected;
          this.startedEvent.Trigger(this, EventArgs.Empty);
        }

      if (this.dirty != kept)
        {
          this.dirty = kept;
          this.stoppedEvent.Trigger(this, EventArgs.Empty);
        }
    }

    internal void Open()
    {
      Document document = OptionModule.GetValue(this.workspace.Document());
      foreach (EntryBase entry in document.Selection())
        {
          document.OpenEntries().Add(entry);
        }

      this.Refresh();
    }

    internal void Close()
    {
      Document document = OptionModule.GetValue(this.workspace.Document());
      foreach (EntryBase entry in document.Selection())
        {
          document.OpenEntries().Remove(entry);
        }

      this.Refresh();
    }

    /// <summary>
    /// Flips the visibility of the scope.
    /// </summary>
    internal void ToggleVisibility()
    {
      this.visibleState = !this.visibleState;
      this.visibilityChangedEvent.Trigger(this.selfRef.contents, EventArgs.Empty);
    }

    /// <summary>
    /// Refreshes the scope on each change of the selection or of the taken entries of the
    /// workspace's document at the time of subscribing.
    /// </summary>
    internal sealed class DocumentSubscription : IDisposable
    {
      internal Document document;
      internal Models.ChangeDelegate handler;

      internal DocumentSubscription(ActivationScope scope)
      {
        FSharpOption<Document> current = scope.workspace.Document();
        if (current == null)
          {
            return;
          }

        this.document = current.Value;
        this.handler = (sender, e) => scope.Refresh();
        this.document.RemovedEntryAdded().AddHandler(this.handler);
        this.document.RemovedEntryRemoved().AddHandler(this.handler);
        this.document.SelectionAdded().AddHandler(this.handler);
        this.document.SelectionRemoved().AddHandler(this.handler);
      }

      public void Dispose()
      {
        if (this.document != null)
          {
            this.document.RemovedEntryAdded().RemoveHandler(this.handler);
            this.document.RemovedEntryRemoved().RemoveHandler(this.handler);
            this.document.SelectionAdded().RemoveHandler(this.handler);
            this.document.SelectionRemoved().RemoveHandler(this.handler);
            this.document = null;
          }
      }
    }
  }
}
