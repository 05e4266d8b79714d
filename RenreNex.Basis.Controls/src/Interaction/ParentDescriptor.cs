using System;
using System.Collections.Generic;
using Documents;
using Handles;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Interaction
{
  /// <summary>
  /// The workflow of a view: its document and the four layers of canvas models. The first layer
  /// follows the document: it holds the models of the document's bound entries, in their order.
  /// The second holds the items attached while something is dragged over the view.
  /// </summary>
  public class ParentDescriptor
  {
    internal FSharpOption<Lazy<CenteringView>> view;
    internal Holder<CanvasEntries.EntryHandle> primary;
    internal Holder<CanvasEntries.EntryHandle> secondary;
    internal Holder<CanvasEntries.EntryHandle> tertiary;
    internal Holder<CanvasEntries.EntryHandle> quaternary;
    internal OwnerTarget host;
    internal FSharpOption<Document> document;
    internal EventHandler<EventArgs> itemsHandler;
    internal FSharpEvent<EventHandler<EventArgs>, EventArgs>[] relayed;

    public ParentDescriptor(FSharpOption<Lazy<CenteringView>> view, Holder<CanvasEntries.EntryHandle> primary, Holder<CanvasEntries.EntryHandle> secondary, Holder<CanvasEntries.EntryHandle> tertiary, Holder<CanvasEntries.EntryHandle> quaternary, OwnerTarget host)
    {
      this.view = view;
      this.primary = primary;
      this.secondary = secondary;
      this.tertiary = tertiary;
      this.quaternary = quaternary;
      this.host = host;
      this.itemsHandler = (sender, e) => this.Synchronize();
      this.relayed = new FSharpEvent<EventHandler<EventArgs>, EventArgs>[8];
      for (int i = 0; i < this.relayed.Length; i++)
        {
          this.relayed[i] = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
        }
    }

    /// <summary>
    /// Gets the document of the workflow, or None.
    /// </summary>
    public FSharpOption<Document> Document()
    {
      return this.document;
    }

    /// <summary>
    /// Sets the document of the workflow; the first layer then shows its entries.
    /// </summary>
    public void A(FSharpOption<Document> value)
    {
      if (this.document != null)
        {
          this.document.Value.RemoveItemsHandler(this.itemsHandler);
        }

      this.document = value;
      if (value != null)
        {
          value.Value.AddItemsHandler(this.itemsHandler);
        }

      this.Synchronize();
    }

    /// <summary>
    /// Gets the store of the first layer.
    /// </summary>
    public IStore Store()
    {
      return this.primary.Store();
    }

    public void AttachItem(ItemWrapper item)
    {
      IStore<CanvasEntries.EntryHandle> store = this.secondary.Store();
      CanvasEntries.EntryHandle handle = item.binding.Handle();
      if (!store.Contains(handle))
        {
          store.Add(handle);
        }
    }

    public void DetachItem(ItemWrapper item)
    {
      this.secondary.Store().Remove(item.binding.Handle());
    }

    public void HandlePrimary(EventArgs e)
    {
      this.relayed[0].Trigger(this, e);
    }

    public void HandleSecondary(EventArgs e)
    {
      this.relayed[1].Trigger(this, e);
    }

    public void HandleTertiary(EventArgs e)
    {
      this.relayed[2].Trigger(this, e);
    }

    public void HandleQuaternary(EventArgs e)
    {
      this.relayed[3].Trigger(this, e);
    }

    public void HandleQuinary(EventArgs e)
    {
      this.relayed[4].Trigger(this, e);
    }

    public void HandleSenary(EventArgs e)
    {
      this.relayed[5].Trigger(this, e);
    }

    public void HandleSeptenary(EventArgs e)
    {
      this.relayed[6].Trigger(this, e);
    }

    public void HandleOctonary(EventArgs e)
    {
      this.relayed[7].Trigger(this, e);
    }

    /// <summary>
    /// Removes the models whose element left the document and adds those of the new bound
    /// entries, so the first layer matches the document.
    /// </summary>
    internal void Synchronize()
    {
      IStore<CanvasEntries.EntryHandle> store = this.primary.Store();
      List<CanvasEntries.EntryHandle> wanted = new List<CanvasEntries.EntryHandle>();
      if (this.document != null)
        {
          foreach (EntryBase entry in this.document.Value.Entries())
            {
              Binding binding = entry as Binding;
              if (binding != null)
                {
                  wanted.Add(binding.Handle());
                }
            }
        }

      foreach (CanvasEntries.EntryHandle handle in new List<CanvasEntries.EntryHandle>(store))
        {
          if (!wanted.Contains(handle))
            {
              store.Remove(handle);
            }
        }

      foreach (CanvasEntries.EntryHandle handle in wanted)
        {
          if (!store.Contains(handle))
            {
              store.Add(handle);
            }
        }
    }
  }
}
