using System;
using System.Collections.Generic;
using Documents;
using Handles;
using Interaction;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Editing
{
  public partial class EditorView
  {
    /// <summary>
    /// A view of a document shows that document. The view draws each bound entry of its first layer on the surface's pane, and the grips of
    /// the entries that have them; both are drawn again when the entry's selection changes.
    /// </summary>
    public EditorView(ParentDescriptor workflow, ContentCanvas surface, OverlayCanvas overlay, EventSource context)
      : base(workflow, surface, overlay)
    {
      Document document = context as Document;
      if (document != null && workflow.Document() == null)
        {
          workflow.A(FSharpOption<Document>.Some(document));
        }

      this.context = context;
      this.selfRef = new FSharpRef<EditorView>(null);
      this.openKey = new object();
      this.closeKey = new object();
      this.items = (IStore<CanvasEntries.EntryHandle>)workflow.Store();
      this.scope = new ActivationScope(workflow);
      this.updatedEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
      this.selfRef.contents = this;

      FSharpFunc<EventInfo, Unit> attach = new InteractionHelpers.AttachOwner(this);
      FSharpFunc<EventInfo, Unit> detach = new InteractionHelpers.DetachOwner(this);
      foreach (CanvasEntries.EntryHandle handle in new List<CanvasEntries.EntryHandle>(this.items))
        {
          attach.Invoke(new EventInfo(handle));
        }

      this.items.Added.AddHandler((sender, e) => attach.Invoke(e));
      this.items.Removed.AddHandler((sender, e) => detach.Invoke(e));
      FSharpFunc<EventArgs, Unit> updated = new InteractionHelpers.RaiseStateEvent(this);
      context.AddChangedHandler((sender, e) => updated.Invoke(e));
    }

    /// <summary>
    /// Builds a view of a document over four new layers.
    /// </summary>
    public static EditorView Create(Document document)
    {
      Holder<CanvasEntries.EntryHandle> first = new Holder<CanvasEntries.EntryHandle>(new ListStore<CanvasEntries.EntryHandle>());
      Holder<CanvasEntries.EntryHandle> second = new Holder<CanvasEntries.EntryHandle>(new ListStore<CanvasEntries.EntryHandle>());
      Holder<CanvasEntries.EntryHandle> third = new Holder<CanvasEntries.EntryHandle>(new ListStore<CanvasEntries.EntryHandle>());
      Holder<CanvasEntries.EntryHandle> fourth = new Holder<CanvasEntries.EntryHandle>(new ListStore<CanvasEntries.EntryHandle>());
      return (EditorView)InteractionHelpers.CreateView(document, first, second, third, fourth, new OwnerTarget(first));
    }
  }
}
