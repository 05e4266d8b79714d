using System;
using Documents;

namespace Editing
{
  /// <summary>
  /// A tool of the palette: it makes the entry that a press on the canvas places.
  /// </summary>
  public class EditorWorkspace
  {
    internal Func<string, EntryBase> factory;

    public EditorWorkspace(Func<string, EntryBase> factory)
    {
      this.factory = factory;
    }

    /// <summary>
    /// Makes a new entry with the given identifier.
    /// </summary>
    public EntryBase CreateEntry(string id)
    {
      return this.factory(id);
    }
  }
}
