using System;
using System.Collections.Generic;

namespace Documents
{
  /// <summary>
  /// Records how to undo each change of a document. The changes since the last flush make one step;
  /// an update group can be cancelled, which undoes its changes.
  /// </summary>
  public class ChangeLog
  {
    internal List<Action> pending = new List<Action>();
    internal List<List<Action>> steps = new List<List<Action>>();
    internal Stack<int> groups = new Stack<int>();
    internal Stack<string> titles = new Stack<string>();
    internal bool undoing;

    internal void Record(Action undo)
    {
      if (!this.undoing)
        {
          this.pending.Add(undo);
        }
    }

    internal void Begin(string title)
    {
      this.groups.Push(this.pending.Count);
      this.titles.Push(title);
    }

    internal void End()
    {
      if (this.groups.Count > 0)
        {
          this.groups.Pop();
          this.titles.Pop();
        }

      if (this.groups.Count == 0)
        {
          this.Flush();
        }
    }

    internal void Cancel()
    {
      if (this.groups.Count == 0)
        {
          return;
        }

      int start = this.groups.Pop();
      this.titles.Pop();
      this.undoing = true;
      try
        {
          for (int i = this.pending.Count - 1; i >= start; i--)
            {
              this.pending[i]();
            }
        }
      finally
        {
          this.undoing = false;
        }

      this.pending.RemoveRange(start, this.pending.Count - start);
    }

    /// <summary>
    /// Makes the changes recorded so far one step. Changes inside an open update group stay
    /// pending until the group ends.
    /// </summary>
    public void Flush()
    {
      if (this.groups.Count == 0 && this.pending.Count > 0)
        {
          this.steps.Add(this.pending);
          this.pending = new List<Action>();
        }
    }
  }
}
