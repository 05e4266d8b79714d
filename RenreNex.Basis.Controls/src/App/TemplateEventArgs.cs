using System;

namespace App;

/// <summary>
/// Provides data for the events of a lexeme at an index of its collection.
/// </summary>
public class TemplateEventArgs: EventArgs
{
    private Lexeme lexeme;
    private int index;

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
    /// Gets the zero-based index of the lexeme in the collection.
    /// </summary>
    public int Index
    {
        get
        {
            return index;
        }
    }

    /// <summary>
    /// Initializes a new instance of the TemplateEventArgs class.
    /// </summary>
    public TemplateEventArgs(Lexeme lexeme, int index)
    {
        this.lexeme = lexeme;
        this.index = index;
    }
}
