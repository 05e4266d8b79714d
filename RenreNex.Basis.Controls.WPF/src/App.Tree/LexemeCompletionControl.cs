using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Factories;

namespace App.Tree
{
    /// <summary>
    /// Defines a lexeme for code completion.
    /// </summary>
    public class Lexeme
    {
        string lexeme = "";
        string insertion = "";
        string description = "";
        int cursorOffset = -1;
        int cursorLength = 0;
        bool isEmbedded = false;
        bool isReadOnly = false;

        /// <summary>
        /// An event handler raised when the <see cref="Text"/> property has changed.
        /// </summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// An event handler raised when the <see cref="Insertion"/> property has changed.
        /// </summary>
        public event EventHandler InsertionChanged;

        /// <summary>
        /// An event handler raised when the <see cref="Display"/> property has changed.
        /// </summary>
        public event EventHandler DisplayChanged;

        /// <summary>
        /// An event handler raised when the <see cref="SelectionStart"/> property has changed.
        /// </summary>
        public event EventHandler SelectionStartChanged;

        /// <summary>
        /// An event handler raised when the <see cref="SelectionLength"/> property has changed.
        /// </summary>
        public event EventHandler SelectionLengthChanged;

        /// <summary>
        /// An event handler raised when the <see cref="PadInsertion"/> property has changed.
        /// </summary>
        public event EventHandler PadInsertionChanged;

        /// <summary>
        /// Gets the lexeme.
        /// </summary>
        public string Text
        {
            get
            {
                return lexeme;
            }
            set
            {
                // Every setter checks writability before comparing, so setting the same value on a
                // read-only lexeme still throws.
                EnsureWritable();
                // Events fire only on an actual change; assigning an equal string raises nothing.
                if (lexeme != value)
                {
                    lexeme = value;
                    OnTextChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the text that is inserted into the text box.
        /// </summary>
        public string Insertion
        {
            get
            {
                return insertion;
            }
            set
            {
                EnsureWritable();
                if (insertion != value)
                {
                    insertion = value;
                    OnInsertionChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the description of the lexeme.
        /// </summary>
        public string Display
        {
            get
            {
                return description;
            }
            set
            {
                EnsureWritable();
                if (description != value)
                {
                    description = value;
                    OnDisplayChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the offset from the beginning of <see cref="Insertion"/> where cursor should be placed.
        /// </summary>
        public int SelectionStart
        {
            get
            {
                return cursorOffset;
            }
            set
            {
                EnsureWritable();
                if (cursorOffset != value)
                {
                    cursorOffset = value;
                    OnSelectionStartChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the length of the word where cursor should be placed after inserting <see cref="Insertion"/>.
        /// </summary>
        public int SelectionLength
        {
            get
            {
                return cursorLength;
            }
            set
            {
                EnsureWritable();
                if (cursorLength != value)
                {
                    cursorLength = value;
                    OnSelectionLengthChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the lexeme should be embeded between spaces or not.
        /// </summary>
        public bool PadInsertion
        {
            get
            {
                return isEmbedded;
            }
            set
            {
                EnsureWritable();
                if (isEmbedded != value)
                {
                    isEmbedded = value;
                    OnPadInsertionChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the lexeme is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
        }

        /// <summary>
        /// Makes the lexeme read-only.
        /// </summary>
        internal void MakeReadOnly()
        {
            // This is one-way: no member clears the flag, so once read-only a lexeme stays so for
            // its lifetime.
            isReadOnly = true;
        }

        /// <summary>
        /// Verify whether write permission.
        /// </summary>
        protected void EnsureWritable()
        {
            if (isReadOnly)
            {
                throw new InvalidOperationException("This is a read-only lexeme.");
            }
        }

        /// <summary>
        /// Raises the <see cref="TextChanged"/> event.
        /// </summary>
        /// <param name="e">Event parameter.</param>
        protected virtual void OnTextChanged(EventArgs e)
        {
            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="InsertionChanged"/> event.
        /// </summary>
        /// <param name="e">Event parameter.</param>
        protected virtual void OnInsertionChanged(EventArgs e)
        {
            if (InsertionChanged != null)
            {
                InsertionChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DisplayChanged"/> event.
        /// </summary>
        /// <param name="e">Event parameter.</param>
        protected virtual void OnDisplayChanged(EventArgs e)
        {
            if (DisplayChanged != null)
            {
                DisplayChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="SelectionStartChanged"/> event.
        /// </summary>
        /// <param name="e">Event parameter.</param>
        protected virtual void OnSelectionStartChanged(EventArgs e)
        {
            if (SelectionStartChanged != null)
            {
                SelectionStartChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="SelectionLengthChanged"/> event.
        /// </summary>
        /// <param name="e">Event parameter.</param>
        protected virtual void OnSelectionLengthChanged(EventArgs e)
        {
            if (SelectionLengthChanged != null)
            {
                SelectionLengthChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="PadInsertionChanged"/> event.
        /// </summary>
        /// <param name="e">Event parameter.</param>
        protected virtual void OnPadInsertionChanged(EventArgs e)
        {
            if (PadInsertionChanged != null)
            {
                PadInsertionChanged(this, e);
            }
        }

        /// <summary>
        /// Returns the lexeme string.
        /// </summary>
        public override string ToString()
        {
            return lexeme;
        }

        /// <summary>
        /// Inserts the lexeme into the specified textbox after properly adding spaces.
        /// </summary>
        public void InsertInto(System.Windows.Controls.TextBox aTextBox)
        {
            // Null text box makes the call a no-op: nothing is inserted and the selection is left
            // alone.
            if (aTextBox != null)
            {
                string aLexeme = this.Insertion;
                int aStart = aTextBox.SelectionStart;
                int aEnd = aStart + aTextBox.SelectionLength;
                int aShift = 0;
                // Padding is applied only when PadInsertion is set and the insertion is non-empty;
                // an empty insertion would otherwise index past its end.
                if (isEmbedded && aLexeme.Length > 0)
                {
                    // A leading space is added only when the character before the selection and
                    // the first character of the insertion would both run together, such as two
                    // letters or two of " ! < = >. At position zero there is no character before,
                    // so no space is added.
                    if (aStart > 0 && IsSpaceNessessaryChar(aTextBox.Text[aStart - 1]) && IsSpaceNessessaryChar(aLexeme[0]))
                    {
                        // add space before
                        aLexeme = " " + aLexeme;
                        // aShift counts the leading space so that SelectionStart stays relative to
                        // the unpadded Insertion. For example, with Insertion "max(x)",
                        // SelectionStart 4 and a space added, the cursor goes to aStart + 1 + 4.
                        ++aShift;
                    }
                    // The trailing check looks at the character just after the replaced selection
                    // (aEnd), not after the caret, so selected text being overwritten never
                    // counts. It tests the last character of the possibly padded string, which is
                    // the same as the last character of Insertion.
                    if (aEnd < aTextBox.Text.Length && IsSpaceNessessaryChar(aTextBox.Text[aEnd]) && IsSpaceNessessaryChar(aLexeme[aLexeme.Length - 1]))
                    {
                        // add space following
                        aLexeme = aLexeme + " ";
                    }
                }
                // Assigning SelectedText replaces the current selection, so aStart and aEnd must
                // be read before this line; afterwards the text box selection reflects the new
                // text.
                aTextBox.SelectedText = aLexeme;
                // A negative SelectionStart (the default -1) means "no placement": the caret goes
                // after everything inserted, including any trailing space. A non-negative value
                // selects SelectionLength characters from that offset, and the trailing space is
                // never counted.
                if (cursorOffset >= 0)
                {
                    aTextBox.Select(aStart + aShift + cursorOffset, cursorLength);
                }
                else
                {
                    // Example: inserting "abc" at 10 with one leading and one trailing space puts
                    // the caret at 10 + 5 = 15.
                    aTextBox.Select(aStart + aLexeme.Length, 0);
                }
            }
        }

        /// <summary>
        /// Determines whether the character requires surrounding spaces.
        /// </summary>
        static bool IsSpaceNessessaryChar(char c)
        {
            // Letters and digits of any script count, since Char.IsLetterOrDigit is Unicode-aware.
            if (Char.IsLetterOrDigit(c))
            {
                return true;
            }
            switch (c)
            {
                case '"':
                case '!':
                case '<':
                case '=':
                case '>':
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Represents a list of items of completion lexemes.
    /// </summary>
    public class LexemeCollection : CollectionBase
    {
        #region Events

        /// <summary>
        /// An event handler raised when an item has been inserted.
        /// </summary>
        public event ValueChangedHandler Inserted;

        /// <summary>
        /// An event handler raised when an item has been removed.
        /// </summary>
        public event ValueChangedHandler Removed;

        /// <summary>
        /// An event handler raised when an item has been replaced.
        /// </summary>
        public event PlotDataChangedHandler Replaced;

        #endregion // Events

        #region Public Methods

        /// <summary>
        /// Returns an item of the collection by the specified index.
        /// </summary>
        public Lexeme this[int index]
        {
            get
            {
                return (Lexeme)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Adds an item to the end of the collection.
        /// </summary>
        public int Add(Lexeme value)
        {
            int result = List.Add(value);
            return result;
        }

        /// <summary>
        /// Adds the contents of another collection to the end of the collection.
        /// </summary>
        public void AddRange(ICollection anCollection)
        {
            // An empty collection skips both range hooks entirely; a non-empty one raises
            // OnInserted per item between them.
            if (anCollection.Count > 0)
            {
                OnAddingRange(anCollection);

                // Each element is cast to Lexeme, so a collection holding other types throws
                // InvalidCastException part-way, leaving earlier items already added.
                foreach (Lexeme item in anCollection)
                {
                    Add(item);
                }

                OnAddedRange(anCollection);
            }
        }

        /// <summary>
        /// Gets the index in the collection of the specified item, if it exists in the collection.
        /// </summary>
        public int IndexOf(Lexeme aLexeme)
        {
            return List.IndexOf(aLexeme);
        }

        /// <summary>
        /// Inserts the specified item into the collection at the specified index.
        /// </summary>
        public void Insert(int index, Lexeme value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes the specified item from the collection.
        /// </summary>
        public void Remove(Lexeme value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Determines whether a specified item is in the collection.
        /// </summary>
        public bool Contains(Lexeme value)
        {
            return (List.Contains(value));
        }

        /// <summary>
        /// Removes all items from the collection one by one.
        /// </summary>
        new public void Clear()
        {
            // Items are removed from the end so each RemoveAt fires OnRemoveComplete with an index
            // still valid in the forwarded list box; removing from the front would work too but
            // shifts every later index each time.
            OnClear();

            // Remove all elements
            for (int index = Count-1; index >= 0; index--)
            {
                RemoveAt(index);
            }

            // Perform additional custom process
            OnClearComplete();
        }

        #endregion // Public Methods

        #region World Change Operations

        /// <summary>
        /// Raises the <see cref="Inserted"/> event.
        /// </summary>
        /// <param name="anItem">Item being added.</param>
        /// <param name="anIndex">Item index being added.</param>
        protected virtual void OnInserted(Lexeme anItem, int anIndex)
        {
            if (Inserted != null)
            {
                Inserted(this, new ArgumentIndexEventArgs(anItem, anIndex));
            }
        }

        /// <summary>
        /// Raises the <see cref="Removed"/> event.
        /// </summary>
        /// <param name="anItem">Item being removed.</param>
        /// <param name="anIndex">Item index being removed.</param>
        protected virtual void OnRemoved(Lexeme anItem, int anIndex)
        {
            if (Removed != null)
            {
                Removed(this, new ArgumentIndexEventArgs(anItem, anIndex));
            }
        }

        /// <summary>
        /// Raises the <see cref="Replaced"/> event.
        /// </summary>
        /// <param name="anOldItem">Old item being replaced.</param>
        /// <param name="aNewItem">New item being replaced.</param>
        /// <param name="anIndex">Item index being replaced.</param>
        protected virtual void OnReplaced(Lexeme anOldItem, Lexeme aNewItem, int anIndex)
        {
            if (Replaced != null)
            {
                Replaced(this, new ArgumentMovedEventArgs(anOldItem, aNewItem, anIndex));
            }
        }

        // Perform additional custom process after inserting an item into the collection.
        protected override void OnInsertComplete(int index, object value)
        {
            // CollectionBase calls these after the inner list has changed, so the index given
            // matches the item's final position.
            OnInserted((Lexeme)value, index);
        }

        // Perform additional custom process after removing an item from the collection.
        protected override void OnRemoveComplete(int index, object value)
        {
            OnRemoved((Lexeme)value, index);
        }

        // Perform additional custom process after setting an item value.
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            OnReplaced((Lexeme)oldValue, (Lexeme)newValue, index);
        }

        /// <summary>
        /// Performs additional custom process when adding a range of items.
        /// </summary>
        protected virtual void OnAddingRange(ICollection aCollection)
        {
        }

        /// <summary>
        /// Performs additional custom process when added a range of items.
        /// </summary>
        protected virtual void OnAddedRange(ICollection aCollection)
        {
        }

        #endregion // World Change Operations
    }

    /// <summary>
    /// Provides data for the lexeme event.
    /// </summary>
    public class LexemeEventArgs : EventArgs
    {
        Lexeme lexeme = null;

        /// <summary>
        /// Gets the lexeme.
        /// </summary>
        public Lexeme Subject
        {
            get
            {
                return lexeme;
            }
        }

        /// <summary>
        /// Creates a new parameter.
        /// </summary>
        public LexemeEventArgs(Lexeme aLexeme)
        {
            lexeme = aLexeme;
        }
    }

    /// <summary>
    /// A control diplaying completion lexemes.
    /// </summary>
    public class LexemeListControl : UserControl
    {
        private const int descriptionMargin = 8;
        private ListBox lexemeListBox;
        private TextBox lexemeDescription;
        private ScrollViewer lexemeDescriptionControl;
        private LexemeCollection lexemeCollection;
        private StackPanel panel;
        private Lexeme selectedLexeme;
        private EventHandler selectedLexemeChanged;
        private EventHandler itemActivated;
        private EventHandler confirmed;

        /// <summary>
        /// Creates a new control.
        /// </summary>
        public LexemeListControl()
        {
            // The forwarder keeps the list box items in step with this collection; all changes
            // must go through Lexemes rather than lexemeListBox.Items, or the two lists and their
            // indices drift apart.
            lexemeCollection = new ItemsForwarder(this);
            lexemeListBox = new ListBox();
            lexemeListBox.SelectionChanged += new SelectionChangedEventHandler(lexemeListBox_OnSelectionChanged);
            lexemeListBox.KeyDown += new KeyEventHandler(lexemeListBox_OnKeyDown);
            lexemeListBox.MouseDoubleClick += new MouseButtonEventHandler(lexemeListBox_OnMouseDoubleClick);
            lexemeListBox.MinWidth = 300.0;
            lexemeListBox.MaxWidth = 300.0;
            lexemeListBox.MinHeight = 200.0;

            // The description box is built here but is shown only after IsDetailVisible is set to
            // true.
            lexemeDescription = new global::System.Windows.Controls.TextBox();
            lexemeDescription.TextWrapping = global::System.Windows.TextWrapping.Wrap;
            lexemeDescription.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Stretch;
            lexemeDescription.IsReadOnly = true;
            // The left margin separates the description from the list beside it in the horizontal
            // panel.
            lexemeDescription.Margin = new Thickness(descriptionMargin, 0, 0, 0);
            lexemeDescription.Width = 250;
            lexemeDescriptionControl = new ScrollViewer();
            lexemeDescriptionControl.HorizontalScrollBarVisibility = global::System.Windows.Controls.ScrollBarVisibility.Auto;
            lexemeDescriptionControl.VerticalScrollBarVisibility = global::System.Windows.Controls.ScrollBarVisibility.Auto;
            lexemeDescriptionControl.Content = lexemeDescription;
            lexemeDescriptionControl.MaxHeight = 200;

            var aScrollViewer = new ScrollViewer();
            aScrollViewer.Content = lexemeListBox;
            aScrollViewer.HorizontalScrollBarVisibility = global::System.Windows.Controls.ScrollBarVisibility.Auto;
            aScrollViewer.VerticalScrollBarVisibility = global::System.Windows.Controls.ScrollBarVisibility.Auto;
            aScrollViewer.MaxWidth = 400;
            aScrollViewer.MaxHeight = 200;

            panel = new StackPanel();
            panel.Orientation = global::System.Windows.Controls.Orientation.Horizontal;
            panel.Children.Add(aScrollViewer);
            Content = panel;
        }

        #region Public Methods

        /// <summary>
        /// Gets the lexeme collection.
        /// </summary>
        public LexemeCollection Lexemes
        {
            get
            {
                return lexemeCollection;
            }
        }

        /// <summary>
        /// Gets the selected lexeme.
        /// </summary>
        public Lexeme Selected
        {
            get
            {
                return selectedLexeme;
            }
        }

        // Sets a new selected lexeme.
        private void SetLexeme(Lexeme nLexeme)
        {
            // Reselecting the same lexeme raises no SelectedChanged.
            if (selectedLexeme != nLexeme)
            {
                selectedLexeme = nLexeme;
                OnSelectedChanged(EventArgs.Empty);
            }
        }

        // Sets a new lexeme description.
        private void SetLexemeDescription()
        {
            if (selectedLexeme != null)
            {
                lexemeDescription.Text = selectedLexeme.Display;
            }
            else
            {
                lexemeDescription.Text = "";
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control must show the lexeme description control.
        /// </summary>
        public bool IsDetailVisible
        {
            // Visibility is judged by whether the scroll viewer is currently parented, so panel
            // membership is the only state.
            get { return lexemeDescriptionControl.Parent != null; }
            set
            {
                // Nothing happens when the requested state already holds, which keeps the control
                // from being added twice.
                if ((lexemeDescriptionControl.Parent != null) != value)
                {
                    if (lexemeDescriptionControl.Parent != null)
                    {
                        panel.Children.Remove(lexemeDescriptionControl);
                    }
                    if (value)
                    {
                        // Adding after removal places the description after the list in the panel.
                        panel.Children.Add(lexemeDescriptionControl);
                    }
                }
            }
        }

        /// <summary>
        /// An event handler raised when the <see cref="Selected"/> property has changed.
        /// </summary>
        public event EventHandler SelectedChanged
        {
            add
            {
                // Handlers are stored in explicit fields so the On methods can invoke them;
                // Delegate.Remove of an unknown handler leaves the list unchanged.
                selectedLexemeChanged = (EventHandler)Delegate.Combine(selectedLexemeChanged, value);
            }
            remove
            {
                selectedLexemeChanged = (EventHandler)Delegate.Remove(selectedLexemeChanged, value);
            }
        }

        /// <summary>
        /// An event handler raised when a lexeme is double-clicked or the Enter key is pressed.
        /// </summary>
        public event EventHandler ItemActivated
        {
            add
            {
                itemActivated = (EventHandler)Delegate.Combine(itemActivated, value);
            }
            remove
            {
                itemActivated = (EventHandler)Delegate.Remove(itemActivated, value);
            }
        }

        /// <summary>
        /// An event handler raised when the Escape key is pressed.
        /// </summary>
        public event EventHandler Confirmed
        {
            add
            {
                confirmed = (EventHandler)Delegate.Combine(confirmed, value);
            }
            remove
            {
                confirmed = (EventHandler)Delegate.Remove(confirmed, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="SelectedChanged"/> event.
        /// </summary>
        /// <param name="e">Event parameter.</param>
        protected virtual void OnSelectedChanged(EventArgs e)
        {
            if (selectedLexemeChanged != null)
            {
                selectedLexemeChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ItemActivated"/> event.
        /// </summary>
        /// <param name="e">Event parameter.</param>
        protected virtual void OnItemActivated(EventArgs e)
        {
            if (itemActivated != null)
            {
                itemActivated(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="Confirmed"/> event.
        /// </summary>
        /// <param name="e">Event parameter.</param>
        protected virtual void OnConfirmed(EventArgs e)
        {
            if (confirmed != null)
            {
                confirmed(this, e);
            }
        }

        #endregion // Public Methods

        #region Internal Handlers

        // Adds the item.
        void AddItem(Lexeme aLexeme, int aIndex)
        {
            AttachLexeme(aLexeme);
            // Attaching comes before the list box insert so change events from this lexeme are
            // already handled when it appears.
            lexemeListBox.Items.Insert(aIndex, aLexeme);
        }

        // Removes the item.
        void RemoveItem(Lexeme aLexeme, int aIndex)
        {
            DetachLexeme(aLexeme);
            lexemeListBox.Items.RemoveAt(aIndex);
        }

        // Replaces the item,
        void SetItem(Lexeme anOldLexeme, Lexeme aNewLexeme, int anIndex)
        {
            DetachLexeme(anOldLexeme);
            AttachLexeme(aNewLexeme);
            // Handlers of the old lexeme are removed first so a replaced item no longer refreshes
            // this control.
            lexemeListBox.Items[anIndex] = aNewLexeme;
        }

        // Attaches the specified lexeme.
        void AttachLexeme(Lexeme aLexeme)
        {
            if (aLexeme != null)
            {
                // Only Text and Display changes are watched; other property changes do not refresh
                // the list.
                aLexeme.TextChanged += new EventHandler(OnLexemeChanged);
                aLexeme.DisplayChanged += OnLexemeDescriptionChanged;
            }
        }

        // Detaches the specified lexeme.
        void DetachLexeme(Lexeme aLexeme)
        {
            if (aLexeme != null)
            {
                // A new delegate for the same target and method compares equal, so this removes
                // the handler added in AttachLexeme.
                aLexeme.TextChanged -= new EventHandler(OnLexemeChanged);
                aLexeme.DisplayChanged -= OnLexemeDescriptionChanged;
            }
        }

        // On lexeme is changed.
        void OnLexemeChanged(object sender, EventArgs e)
        {
            // Regenerates the items, since a ListBox item shows ToString, which returns Text.
            lexemeListBox.Items.Refresh();
        }

        // On lexeme description is changed.
        void OnLexemeDescriptionChanged(object sender, EventArgs e)
        {
            // Description changes of lexemes other than the selected one are ignored, since only
            // the selected one is shown.
            if (Selected == sender)
            {
                SetLexemeDescription();
            }
        }

        // On selected lexeme is changed.
        void lexemeListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection or a non-Lexeme item becomes null, which also clears the
            // description.
            SetLexeme(lexemeListBox.SelectedItem as Lexeme);
            SetLexemeDescription();
        }

        // On lexeme is selected.
        void lexemeListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled keeps it from routing further before ItemActivated fires.
            e.Handled = true;
            OnItemActivated(e);
        }

        // On keys
        void lexemeListBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter and Escape are consumed; other keys reach the list box for navigation.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                OnItemActivated(e);
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                // Escape raises Confirmed, not ItemActivated, so listeners can close without
                // inserting.
                OnConfirmed(e);
            }
        }

        #endregion // Internal Handlers

        /// <summary>
        /// Forwards the collection changes to the list box of the owner control.
        /// </summary>
        protected class ItemsForwarder : LexemeCollection
        {
            protected readonly LexemeListControl owner;

            public ItemsForwarder(LexemeListControl anOwner)
            {
                owner = anOwner;
            }

            protected override void OnInserted(Lexeme aLexeme, int anIndex)
            {
                owner.AddItem(aLexeme, anIndex);
            }

            protected override void OnRemoved(Lexeme aLexeme, int anIndex)
            {
                owner.RemoveItem(aLexeme, anIndex);
            }

            protected override void OnReplaced(Lexeme anOldLexeme, Lexeme aNewLexeme, int anIndex)
            {
                owner.SetItem(anOldLexeme, aNewLexeme, anIndex);
            }
        }
    }
}
