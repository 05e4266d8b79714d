using System;

namespace App;

/// <summary>
/// Provides data for the event of a lexeme replaced with another one in its collection.
/// </summary>
public class LexemeSetEventArgs: EventArgs
{
    private Lexeme oldLexeme;
    private Lexeme newLexeme;
    private int index;

    /// <summary>
    /// Gets the replaced lexeme.
    /// </summary>
    public Lexeme OldLexeme
    {
        get
        {
            return oldLexeme;
        }
    }

    /// <summary>
    /// Gets the new lexeme.
    /// </summary>
    public Lexeme NewLexeme
    {
        get
        {
            return newLexeme;
        }
    }

    /// <summary>
    /// Gets the zero-based index of the replaced lexeme.
    /// </summary>
    public int Index
    {
        get
        {
            return index;
        }
    }

    /// <summary>
    /// Initializes a new instance of the LexemeSetEventArgs class.
    /// </summary>
    public LexemeSetEventArgs(Lexeme oldLexeme, Lexeme newLexeme, int index)
    {
        this.oldLexeme = oldLexeme;
        this.newLexeme = newLexeme;
        this.index = index;
    }
}
