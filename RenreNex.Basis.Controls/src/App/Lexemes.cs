using System;
using System.Collections;
using Avalonia.Controls;

using App.Tabs;

namespace App;

/// <summary>
/// Represents a lexeme that is bound to a text box in the user interface.
/// </summary>
public class Lexeme
{
    private string name = "";
    private string insertionText = "";
    private string help = "";
    /// <summary>
    /// A negative offset means the cursor goes after the inserted text; zero or more is measured
    /// from the start of the lexeme's own text.
    /// </summary>
    private int cursorOffset = -1;
    private int cursorLength = 0;
    private bool isSpaced = false;
    
    /// <summary>
    /// Once set, the read-only flag is never cleared; every setter below throws while it is set.
    /// </summary>
    private bool isReadOnly = false;

    internal void MarkReadOnly()
    {
        isReadOnly = true;
    }

    /// <summary>
    /// Throws an exception if the lexeme is read-only.
    /// </summary>
    protected void ThrowIfReadOnly()
    {
        if (isReadOnly) {
            throw new InvalidOperationException("This is a read-only lexeme.");
        }
    }

    /// <summary>
    /// Gets or sets the name of the lexeme.
    /// </summary>
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            if (isReadOnly) {
                throw new InvalidOperationException("This is a read-only lexeme.");
            }
            // Change events fire only when the value actually differs, so assigning the same value
            // is silent.
            if (name != value) {
                name = value;
                OnNameChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Gets or sets the string to be inserted into the bound text box during
    /// user interaction.
    /// </summary>
    public string Value
    {
        get
        {
            return insertionText;
        }
        set
        {
            if (isReadOnly) {
                throw new InvalidOperationException("This is a read-only lexeme.");
            }
            if (insertionText != value) {
                insertionText = value;
                OnValueChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Gets or sets the help for the lexeme.
    /// </summary>
    public string Description
    {
        get
        {
            return help;
        }
        set
        {
            if (isReadOnly) {
                throw new InvalidOperationException("This is a read-only lexeme.");
            }
            if (help != value) {
                help = value;
                OnDescriptionChanged(EventArgs.Empty);
            }
        }
    }
    
    /// <summary>
    /// Gets or sets an offset of the cursor inside the lexeme relative to the data inserted.
    /// The default value is -1 meaning that the cursor should set to the end of the lexeme.
    /// </summary>
    public int Position
    {
        get
        {
            return cursorOffset;
        }
        set
        {
            if (isReadOnly) {
                throw new InvalidOperationException("This is a read-only lexeme.");
            }
            if (cursorOffset != value) {
                cursorOffset = value;
                OnPositionChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Gets or sets a length of text that is currently selected after inserting the data.
    /// </summary>
    public int Length
    {
        get
        {
            return cursorLength;
        }
        set
        {
            if (isReadOnly) {
                throw new InvalidOperationException("This is a read-only lexeme.");
            }
            if (cursorLength != value) {
                cursorLength = value;
                OnLengthChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Determines whether the lexeme is read-only.
    /// </summary>
    public bool IsReadOnly
    {
        get
        {
            return isReadOnly;
        }
    }

    /// <summary>
    /// Indicates that the lexeme must be placed between spaces
    /// when the text inserted into the text box is ready for compilation.
    /// </summary>
    public bool PadWithSpaces
    {
        get
        {
            return isSpaced;
        }
        set
        {
            if (isReadOnly) {
                throw new InvalidOperationException("This is a read-only lexeme.");
            }
            if (isSpaced != value) {
                isSpaced = value;
                OnPadChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Occurs when the Name property changes.
    /// </summary>
    public event EventHandler? NameChanged;

    /// <summary>
    /// Occurs when the Value property changes.
    /// </summary>
    public event EventHandler? ValueChanged;

    /// <summary>
    /// Occurs when the Description property changes.
    /// </summary>
    public event EventHandler? DescriptionChanged;

    /// <summary>
    /// Occurs when the Position property changes.
    /// </summary>
    public event EventHandler? PositionChanged;

    /// <summary>
    /// Occurs when the Length property changes.
    /// </summary>
    public event EventHandler? LengthChanged;

    /// <summary>
    /// Occurs when the PadWithSpaces property changes.
    /// </summary>
    public event EventHandler? PadChanged;

    /// <summary>
    /// Raises the NameChanged event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected virtual void OnNameChanged(EventArgs e)
    {
        if (NameChanged != null) {
            NameChanged(this, e);
        }
    }

    /// <summary>
    /// Raises the ValueChanged event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected virtual void OnValueChanged(EventArgs e)
    {
        if (ValueChanged != null) {
            ValueChanged(this, e);
        }
    }

    /// <summary>
    /// Raises the DescriptionChanged event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected virtual void OnDescriptionChanged(EventArgs e)
    {
        if (DescriptionChanged != null) {
            DescriptionChanged(this, e);
        }
    }

    /// <summary>
    /// Raises the PositionChanged event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected virtual void OnPositionChanged(EventArgs e)
    {
        if (PositionChanged != null) {
            PositionChanged(this, e);
        }
    }

    /// <summary>
    /// Raises the LengthChanged event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected virtual void OnLengthChanged(EventArgs e)
    {
        if (LengthChanged != null) {
            LengthChanged(this, e);
        }
    }

    /// <summary>
    /// Raises the PadChanged event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected virtual void OnPadChanged(EventArgs e)
    {
        if (PadChanged != null) {
            PadChanged(this, e);
        }
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
        return name;
    }

    /// <summary>
    /// Inserts the text of the lexeme into a text box.
    /// </summary>
    /// <param name="textBox">The target text box.</param>
    public void ApplyTo(TextBox textBox)
    {
        if (textBox != null) {
            var text = Value;
            // Both selection ends are captured before the replacement, because setting
            // SelectedText moves them.
            var selectionStart = Math.Min(textBox.SelectionStart, textBox.SelectionEnd);
            var selectionEnd = Math.Max(textBox.SelectionStart, textBox.SelectionEnd);
            // Counts the leading space added in front of the text, so a cursor offset stays
            // relative to the lexeme rather than the padding.
            var x = 0;
            // Padding applies only to non-empty text; an empty value is inserted as is.
            if (isSpaced && text.Length > 0) {
                // A leading space is added only when the character before the selection and the
                // first character of the lexeme would otherwise run together, for example
                // inserting "and" after "x" gives "x and".
                if (selectionStart > 0 && IsAlphaDigit(textBox.Text[selectionStart - 1]) && IsAlphaDigit(text[0])) {
                    text = " " + text;
                    x++;
                }
                // A trailing space is added on the same rule at the end of the selection; it does
                // not shift the cursor offset.
                if (selectionEnd < textBox.Text.Length && IsAlphaDigit(textBox.Text[selectionEnd]) && IsAlphaDigit(text[text.Length - 1])) {
                    text = text + " ";
                }
            }
            textBox.SelectedText = text;
            // With the default offset the caret lands after all inserted text, trailing space
            // included, for example selection at 5 and " and " gives caret 10.
            if (cursorOffset < 0) {
                textBox.SelectionStart = selectionStart + text.Length;
                textBox.SelectionEnd = selectionStart + text.Length;
            } else {
                // Offset 2 and length 3 with a leading space and selection at 5 select characters
                // 8 to 11.
                textBox.SelectionStart = selectionStart + x + cursorOffset;
                textBox.SelectionEnd = selectionStart + x + cursorOffset + cursorLength;
            }
        }
    }

    /// <summary>
    /// Besides letters and digits, these operator characters are treated as joinable, so they also
    /// trigger padding next to a word.
    /// </summary>
    private static bool IsAlphaDigit(char x)
    {
        if (char.IsLetterOrDigit(x)) {
            return true;
        }
        switch (x) {
        case '!':
        case '"':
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
/// Represents a collection of lexemes.
/// </summary>
public class LexemeCollection: CollectionBase
{
    /// <summary>
    /// Gets or sets the lexeme by the specified index.
    /// </summary>
    public Lexeme this[int index] {
        get { return (Lexeme)List[index]; }
        set { List[index] = value; }
    }

    /// <summary>
    /// Adds the specified lexeme to the collection.
    /// </summary>
    /// <param name="lexeme">The lexeme to be added to the collection.</param>
    public int Add2(Lexeme lexeme)
    {
        return List.Add(lexeme);
    }

    /// <summary>
    /// Adds the lexemes contained in another collection to the collection.
    /// </summary>
    /// <param name="lexemes">The collection which containes the lexemes to be added.</param>
    public void AddRange(ICollection lexemes)
    {
        // An empty range raises neither the adding nor the added hook.
        if (lexemes.Count > 0) {
            OnRangeAdding(lexemes);
            foreach (Lexeme lexeme in lexemes) {
                Add2(lexeme);
            }
            OnRangeAdded(lexemes);
        }
    }

    /// <summary>
    /// Gets the index of lexeme in the collection, the first found from the beginning of the collection.
    /// </summary>
    /// <param name="lexeme">The lexeme to be examined.</param>
    /// <returns>The index of the lexeme, -1 if the lexeme was not found in the collection.</returns>
    public int IndexOf(Lexeme lexeme)
    {
        return List.IndexOf(lexeme);
    }

    /// <summary>
    /// Inserts the lexeme into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the place where we should to insert the lexeme. </param>
    /// <param name="lexeme">The lexeme to be inserted. </param>
    public void Insert(int index, Lexeme lexeme)
    {
        List.Insert(index, lexeme);
    }

    /// <summary>
    /// Removes the specified lexeme from the collection.
    /// </summary>
    /// <param name="lexeme">The lexeme to be removed from the collection.</param>
    public void Remove2(Lexeme lexeme)
    {
        List.Remove(lexeme);
    }

    /// <summary>
    /// Determines whether the collection contains the specified lexeme.
    /// </summary>
    /// <param name="lexeme">The lexeme to be examined.</param>
    /// <returns>true if the lexeme is in the collection, otherwise false.</returns>
    public bool Contains(Lexeme lexeme)
    {
        return List.Contains(lexeme);
    }

    /// <summary>
    /// Removes all lexemes from the collection.
    /// </summary>
    public void ClearAll()
    {
        OnClear();
        // Removing from the end keeps the remaining indexes valid and raises a removal event for
        // each lexeme, unlike Clear, so listeners can unsubscribe.
        for (int i = (Count - 1); i >= 0; i--) {
            RemoveAt(i);
        }
        OnClearComplete();
    }

    /// <summary>
    /// Occurs when a lexeme was inserted into the collection.
    /// </summary>
    public event TemplateChangedHandler? ItemInserted;
    
    /// <summary>
    /// Occurs when a lexeme was removed from the collection.
    /// </summary>
    public event TemplateChangedHandler? ItemRemoved;

    /// <summary>
    /// Occurs when a lexeme was replaced with another lexeme in the collection.
    /// </summary>
    public event AxisChangedHandler? ItemReplaced;

    /// <summary>
    /// Raises the ItemInserted event.
    /// </summary>
    /// <param name="index">The zero-based index at which the lexeme was inserted.</param>
    /// <param name="lexeme">The inserted lexeme.</param>
    protected virtual void OnItemInserted(Lexeme lexeme, int index)
    {
        if (ItemInserted != null) {
            ItemInserted(this, new TemplateEventArgs(lexeme, index));
        }
    }

    /// <summary>
    /// Raises the ItemRemoved event.
    /// </summary>
    /// <param name="index">The zero-based index which contained the lexeme.</param>
    /// <param name="lexeme">The removed lexeme.</param>
    protected virtual void OnItemRemoved(Lexeme lexeme, int index)
    {
        if (ItemRemoved != null) {
            ItemRemoved(this, new TemplateEventArgs(lexeme, index));
        }
    }

    /// <summary>
    /// Raises the ItemReplaced event.
    /// </summary>
    /// <param name="index">The zero-based index of the replaced lexeme.</param>
    /// <param name="oldLexeme">The replaced lexeme.</param>
    /// <param name="newLexeme">The new lexeme.</param>
    protected virtual void OnItemReplaced(Lexeme oldLexeme, Lexeme newLexeme, int index)
    {
        if (ItemReplaced != null) {
            ItemReplaced(this, new LexemeSetEventArgs(oldLexeme, newLexeme, index));
        }
    }
    
    /// <summary>
    /// Performs additional custom processes after inserting an element into the System.Collections.CollectionBase instance.
    /// </summary>
    /// <param name="index">The zero-based index at which value should be inserted. </param>
    /// <param name="value">The System.Object to insert. The value can be null.</param>
    protected override void OnInsertComplete(int index, object value)
    {
        // Each single change goes through the matching notification, so a subclass can mirror the
        // collection item by item.
        OnItemInserted((Lexeme)value, index);
    }

    /// <summary>
    /// Performs additional custom processes after removing a value from the System.Collections.CollectionBase instance.
    /// </summary>
    /// <param name="index">The zero-based index at index of value can be found. </param>
    /// <param name="value">The value to remove. The value can be null.</param>
    protected override void OnRemoveComplete(int index, object value)
    {
        OnItemRemoved((Lexeme)value, index);
    }

    /// <summary>
    /// Performs additional custom processes after setting a value in the System.Collections.CollectionBase instance.
    /// </summary>
    /// <param name="index">The zero-based index at which where the oldValue can be found. </param>
    /// <param name="oldValue">The value to replace with newValue. </param>
    /// <param name="newValue">The new value of the element at index.</param>
    protected override void OnSetComplete(int index, object oldValue, object newValue)
    {
        OnItemReplaced((Lexeme)oldValue, (Lexeme)newValue, index);
    }
    
    /// <summary>
    /// Performs additional processes before adding several lexemes to the collection.
    /// </summary>
    /// <param name="lexemes">The collection which contains lexemes to be added.</param>
    protected virtual void OnRangeAdding(ICollection lexemes)
    {
    }
    
    /// <summary>
    /// Performs additional processes after adding several lexemes to the collection.
    /// </summary>
    /// <param name="lexemes">The collection which was added to this collection.</param>
    protected virtual void OnRangeAdded(ICollection lexemes)
    {        
    }
}

/// <summary>
/// Provides data for events related to a lexeme.
/// </summary>
public class LexemeEventArgs: EventArgs
{
    private Lexeme lexeme;
    
    /// <summary>
    /// Gets the lexeme associated with the event.
    /// </summary>
    public Lexeme Lexeme
    {
        get
        {
            return lexeme;
        }
    }
    
    /// <summary>
    /// Initializes a new instance of the LexemeEventArgs class.
    /// </summary>
    /// <param name="lexeme">The lexeme associated with the event.</param>
    public LexemeEventArgs(Lexeme lexeme)
    {
        this.lexeme = lexeme;
    }
}
