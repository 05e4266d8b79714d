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
    internal bool reverting;

    /// <summary>
    /// Raised with each step made by Flush.
    /// </summary>
    public event Action<ChangeLog, List<Action>> Flushed;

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
      if (this.groups.Count == 0 && this.pending.Count > 0 && !this.reverting)
        {
          List<Action> step = this.pending;
          this.steps.Add(step);
          this.pending = new List<Action>();
          this.Flushed?.Invoke(this, step);
        }
    }

    /// <summary>
    /// Undoes the changes of a step, last first, and returns the step that does them again.
    /// </summary>
    public List<Action> Revert(List<Action> step)
    {
      List<Action> saved = this.pending;
      this.pending = new List<Action>();
      this.reverting = true;
      try
        {
          for (int i = step.Count - 1; i >= 0; i--)
            {
              step[i]();
            }

          return this.pending;
        }
      finally
        {
          this.pending = saved;
          this.reverting = false;
        }
    }
  }
}
