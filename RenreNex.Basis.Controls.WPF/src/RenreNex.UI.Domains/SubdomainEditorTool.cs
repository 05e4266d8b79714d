/*
 * Wraps a SubdomainEditor in a user control. It keeps the editor active only while this control is
 * visible, and it holds the project's exclusive panel slot while the editor has changes not yet
 * applied. Visibility changes go through OnIsVisibleChanged into UpdateIsActive, which sets the
 * editor's activity. The editor's can-apply notifications reach subdomainEditor_CanApplyChanged,
 * which sets or clears ExclusiveElement on the collection returned by PanelManager.
 */
namespace RenreNex.UI.Domains;

using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using App.Tree;

/// <summary>
/// Represents a tool that hosts the sub-model editor.
/// </summary>
public class SubdomainEditorTool : UserControl
{
    // the localized texts
    private static readonly string? subdomainEditorToolText;
    private static readonly string? savingSubdomainText;
    private static readonly string? savingSubdomainCaption;

    // the subdomain editor
    private readonly SubdomainEditor subdomainEditor;

    static SubdomainEditorTool()
    {
        var resources = new ResourceManager(typeof(SubdomainEditorTool));
        subdomainEditorToolText = resources.GetString("subdomainEditorToolText");
        savingSubdomainText = resources.GetString("savingSubdomainText");
        savingSubdomainCaption = resources.GetString("savingSubdomainCaption");
    }

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public SubdomainEditorTool()
    {
        subdomainEditor = new SubdomainEditor();
        subdomainEditor.VerticalAlignment = VerticalAlignment.Stretch;
        subdomainEditor.HorizontalAlignment = HorizontalAlignment.Stretch;
        // The editor is already inactive when constructed, so this call changes nothing; after
        // this, its activity follows IsVisible whenever IsVisibleChanged fires.
        subdomainEditor.SetIsActive(false);
        subdomainEditor.AddAcceptRequested(subdomainEditor_Requested);
        subdomainEditor.AddCancelRequested(subdomainEditor_Requested);
        subdomainEditor.AddCanApplyChanged(subdomainEditor_CanApplyChanged);
        IsVisibleChanged += OnIsVisibleChanged;
        Content = subdomainEditor;
    }

    /// <summary>
    /// Gets the subdomain editor.
    /// </summary>
    public SubdomainEditor GetEditor()
    {
        return subdomainEditor;
    }

    private void UpdateIsActive(object? sender, EventArgs e)
    {
        subdomainEditor.SetIsActive(IsVisible);
    }

    private void subdomainEditor_Requested(object? sender, EventArgs e)
    {
    }

    private void subdomainEditor_CanApplyChanged(object? sender, EventArgs e)
    {
        // Without a project there is no element collection to update, so the notification is
        // ignored.
        if (subdomainEditor.GetProject() != null)
        {
            ElementCollection elements = subdomainEditor.GetProject()!.PanelManager();
            if (subdomainEditor.GetCanApply())
            {
                // With pending changes, the editor takes the slot if it is free; if another
                // element already holds it, an InvalidOperationException is thrown instead of
                // replacing that element.
                if (elements.ExclusiveElement == null)
                {
                    elements.ExclusiveElement = subdomainEditor;
                    return;
                }
                if (elements.ExclusiveElement != subdomainEditor)
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                // Without pending changes, the editor releases the slot only if it holds it; an
                // empty slot is left alone, while a slot held by another element throws.
                if (elements.ExclusiveElement == subdomainEditor)
                {
                    elements.ExclusiveElement = null;
                    return;
                }
                if (elements.ExclusiveElement != null)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        UpdateIsActive(sender, EventArgs.Empty);
    }
}
