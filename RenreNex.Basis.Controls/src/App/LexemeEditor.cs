using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;

using App.Tabs;

namespace App;

/// <summary>
/// Manages a popup that assists with inserting lexemes into a bound text box. 
/// </summary>
public class LexemeEditor: UserControl
{
    // Spacing (in pixels) between controls.
    private const int spacing = 8;
    
    private ListBox lexemeListBox = null!;
    private TextBox lexemeHelpTextBox = null!;
    private ScrollViewer lexemeHelpScrollViewer = null!;
    private LexemeCollection lexemes = null!;
    private Lexeme? currentLexeme = null;
    private StackPanel boxPanel;
    
    /// <summary>
    /// Initializes a new instance of the LexemeEditor class.
    /// </summary>
    public LexemeEditor()
    {
        // The collection reports every insertion, removal and replacement back to this editor,
        // which keeps the list box items in the same order.
        lexemes = new EditorCollectionSink(this);
        
        // Create a list box.
        lexemeListBox = new ListBox();
        lexemeListBox.SelectionChanged += this.LexemeListBox_SelectionChanged;
        lexemeListBox.KeyDown +=this.LexemeListBox_KeyDown;
        lexemeListBox.DoubleTapped += this.LexemeListBox_DoubleTapped;
        lexemeListBox.BorderThickness = new Thickness(1);
        // In the browser the list and help areas are smaller.
        if (OperatingSystem.IsBrowser()) {
            lexemeListBox.MinWidth = 200;
            lexemeListBox.MinHeight = 150;
        } else {
            lexemeListBox.MinWidth = 300;
            lexemeListBox.MinHeight = 200;
        }

        // Create a help text box.
        lexemeHelpTextBox = new TextBox();
        lexemeHelpTextBox.TextWrapping = Avalonia.Media.TextWrapping.Wrap;
        lexemeHelpTextBox.HorizontalAlignment = HorizontalAlignment.Stretch;
        lexemeHelpTextBox.IsReadOnly = true;
        lexemeHelpTextBox.Margin = new Thickness(spacing, 0, 0, 0);
        lexemeHelpTextBox.Width = 250;

        // Create a scroll viewer placed before the help text box.
        lexemeHelpScrollViewer = new ScrollViewer();
        lexemeHelpScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        lexemeHelpScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        lexemeHelpScrollViewer.Content = lexemeHelpTextBox;
        if (OperatingSystem.IsBrowser()) {
            lexemeHelpScrollViewer.MaxHeight = 177;
        } else {
            lexemeHelpScrollViewer.MaxHeight = 200;
        }

        var scrollViewerForListBox = new ScrollViewer();
        scrollViewerForListBox.Content = lexemeListBox;
        scrollViewerForListBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        scrollViewerForListBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        if (OperatingSystem.IsBrowser()) {
            scrollViewerForListBox.MaxWidth = 200;
            scrollViewerForListBox.MaxHeight = 177;
        } else {
            scrollViewerForListBox.MaxWidth = 400;
            scrollViewerForListBox.MaxHeight = 200;
        }

        // Add panels.
        boxPanel = new StackPanel();
        boxPanel.Orientation = Orientation.Horizontal;
        boxPanel.Children.Add(scrollViewerForListBox);
        
        // Set content.
        Content = boxPanel;
    }    

    /// <summary>
    /// Gets the lexemes associated with this manager.
    /// </summary>
    public LexemeCollection Lexemes
    {
        get
        {
            return lexemes;
        }
    }
    
    /// <summary>
    /// Gets the lexeme selected by user interaction.
    /// </summary>
    public Lexeme? Selected
    {
        get
        {
            return currentLexeme;
        }
    }

    /// <summary>
    /// Chosen fires only when the selection actually changes to a different lexeme or to none.
    /// </summary>
    private void SetSelected(Lexeme? lexeme)
    {
        if (currentLexeme != lexeme) {
            currentLexeme = lexeme;
            OnChosen(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Occurs when the selected lexeme changes.
    /// </summary>
    public event EventHandler? Chosen;

    /// <summary>
    /// Raises the Chosen event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected virtual void OnChosen(EventArgs e)
    {
        if (Chosen != null) {
            Chosen(this, e);
        }
    }

    /// <summary>
    /// Handles a lexeme inserted into the collection.
    /// </summary>
    private void OnLexemeInserted(Lexeme lexeme, int index)
    {
        // Handlers are attached before the item appears in the list, so a rename right after
        // insertion is still shown.
        RegisterLexeme(lexeme);
        lexemeListBox.Items.Insert(index, lexeme);
    }
    
    /// <summary>
    /// Handles a lexeme removed from the collection.
    /// </summary>
    private void OnLexemeRemoved(Lexeme lexeme, int index)
    {
        // Handlers are detached so a removed lexeme no longer refreshes this editor.
        UnregisterLexeme(lexeme);
        lexemeListBox.Items.RemoveAt(index);
    }

    /// <summary>
    /// Handles a lexeme replaced with another lexeme in the collection.
    /// </summary>
    private void OnLexemeSet(Lexeme oldLexeme, Lexeme newLexeme, int index)
    {
        UnregisterLexeme(oldLexeme);
        RegisterLexeme(newLexeme);
        lexemeListBox.Items[index] = newLexeme;
    }
    
    private void RegisterLexeme(Lexeme? lexeme)
    {
        if (lexeme != null) {
            lexeme.NameChanged += this.LexemeNameChanged;
            lexeme.DescriptionChanged += this.LexemeHelpChanged;
        }
    }
    
    private void UnregisterLexeme(Lexeme? lexeme)
    {
        if (lexeme != null) {
            lexeme.NameChanged -= this.LexemeNameChanged;
            lexeme.DescriptionChanged -= this.LexemeHelpChanged;
        }
    }

    private void LexemeNameChanged(object? source, EventArgs e)
    {
        // The item text is built from ToString when the item is added, so the renamed lexeme is
        // put back in place to rebuild it, keeping the selection without raising Chosen.
        int index = lexemeListBox.Items.IndexOf(source);
        if (index >= 0) {
            bool wasSelected = lexemeListBox.SelectedIndex == index;
            lexemeListBox.SelectionChanged -= this.LexemeListBox_SelectionChanged;
            lexemeListBox.Items.RemoveAt(index);
            lexemeListBox.Items.Insert(index, source);
            if (wasSelected) {
                lexemeListBox.SelectedIndex = index;
            }
            lexemeListBox.SelectionChanged += this.LexemeListBox_SelectionChanged;
        }
        lexemeListBox.InvalidateVisual();
    }
    
    private void LexemeHelpChanged(object? source, EventArgs e)
    {
        // Help text is refreshed only for the lexeme currently shown.
        if (Selected == source) {
            RefreshHelp();
        }
    }
    
    private void LexemeListBox_SelectionChanged(object? source, SelectionChangedEventArgs e)
    {
        SetSelected(lexemeListBox.SelectedItem as Lexeme);
        RefreshHelp();
    }

    private void LexemeListBox_DoubleTapped(object? source, TappedEventArgs e)
    {
        // Marked handled so the double tap does not also reach the hosting text box.
        e.Handled = true;
        OnAccepted(e);
    }

    private void LexemeListBox_KeyDown(object? source, KeyEventArgs e)
    {
        // Enter accepts and Escape cancels; other keys pass on to the list box.
        if (e.Key == Key.Enter) {
            e.Handled = true;
            OnAccepted(e);
        } else if (e.Key == Key.Escape) {
            e.Handled = true;
            OnCancelled(e);
        }
    }

    private void RefreshHelp()
    {
        if (currentLexeme != null) {
            lexemeHelpTextBox.Text = currentLexeme.Description;
        } else {
            lexemeHelpTextBox.Text = "";
        }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the help is displayed.
    /// </summary>
    public bool DetailShown
    {
        get
        {
            // The help area counts as shown exactly when it sits in the panel; it is added after
            // the list, so it appears on the right.
            return lexemeHelpScrollViewer.Parent != null;
        }
        set
        {
            // Acts only on a real change, so setting the current value neither moves nor
            // duplicates the help area.
            if ((lexemeHelpScrollViewer.Parent != null) != value) {
                if (lexemeHelpScrollViewer.Parent != null) {
                    boxPanel.Children.Remove(lexemeHelpScrollViewer);
                }
                if (value) {
                    boxPanel.Children.Add(lexemeHelpScrollViewer);
                }
            }
        }
    }

    /// <summary>
    /// Occurs when the item should be inserted into the bound text box.
    /// </summary>
    public event EventHandler? Accepted;
    
    /// <summary>
    /// Occurs when the item should be cancelled.
    /// </summary>
    public event EventHandler? Cancelled;

    /// <summary>
    /// Raises the Accepted event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected virtual void OnAccepted(EventArgs e)
    {
        if (Accepted != null) {
            Accepted(this, e);
        }
    }

    /// <summary>
    /// Raises the Cancelled event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected virtual void OnCancelled(EventArgs e)
    {
        if (Cancelled != null) {
            Cancelled(this, e);
        }
    }
    
    #region Inner classes
    
    // A dedicated collection of lexemes.
    protected class EditorCollectionSink: LexemeCollection
    {
        protected readonly LexemeEditor owner;
        
        public EditorCollectionSink(LexemeEditor owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Performs additional custom processes when inserting a new value.
        /// </summary>
        protected override void OnItemInserted(Lexeme lexeme, int index)
        {
            owner.OnLexemeInserted(lexeme, index);
        }
    
        /// <summary>
        /// Performs additional custom processes when removing a value.
        /// </summary>
        protected override void OnItemRemoved(Lexeme lexeme, int index)
        {
            owner.OnLexemeRemoved(lexeme, index);
        }
    
        /// <summary>
        /// Performs additional custom processes when setting a new value.
        /// </summary>
        protected override void OnItemReplaced(Lexeme oldLexeme, Lexeme newLexeme, int index)
        {
            owner.OnLexemeSet(oldLexeme, newLexeme, index);
        }
    }

    #endregion
}
