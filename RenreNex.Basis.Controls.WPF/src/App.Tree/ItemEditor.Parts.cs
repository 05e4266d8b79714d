/*
 * Lets callers subscribe to four of the editor's change events, with each method adding the
 * handler to its matching event.
 */
using System;

namespace App.Tree;

public abstract partial class ItemEditor
{
    public void AddIsEnabledChanged(EventHandler handler)
    {
        IsEnabledChanged += handler;
    }

    public void AddIsActiveChanged(EventHandler handler)
    {
        IsActiveChanged += handler;
    }

    public void AddFooterChanged(EventHandler handler)
    {
        FooterChanged += handler;
    }

    public void AddTagChanged(EventHandler handler)
    {
        TagChanged += handler;
    }
}
