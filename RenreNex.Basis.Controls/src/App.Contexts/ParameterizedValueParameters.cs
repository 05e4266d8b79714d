/*
 * Event-argument types that attach positions or keys to an affected record. Each hides the
 * inherited Item with a new property of another type, so what Item returns depends on the static
 * type of the variable: through ItemEventArgs it is the record, through these classes it is the
 * first index or key.
 */
using App.Events;
using Core;

namespace App.Contexts;

using ItemEventArgs = App.Events.ItemEventArgs;

/// <summary>
/// Built by ItemCollection.CreateQuantityArgs for insert and remove notifications; Item here is the
/// list index.
/// </summary>
public class QuantityEventArgs : ItemEventArgs
{
    private int index;

    public new int Item
    {
        get
        {
            return this.index;
        }
    }

    public QuantityEventArgs(IRecordNotifier item, int index) : base(item)
    {
        this.index = index;
    }
}

/// <summary>
/// Item is the start position and End the end position of a span for the record.
/// </summary>
public class RangeEventArgs : ItemEventArgs
{
    private int start;

    private int end;

    public new int Item
    {
        get
        {
            return this.start;
        }
    }

    public int End
    {
        get
        {
            return this.end;
        }
    }

    public RangeEventArgs(IRecordNotifier item, int start, int end) : base(item)
    {
        this.start = start;
        this.end = end;
    }
}

/// <summary>
/// Built by ItemCollection.CreateMoveArgs: Item is the old key, Second the new key, and FirstIndex
/// and SecondIndex the old and new positions. For a key change, ReorderItemAt passes the same index
/// twice.
/// </summary>
public class SwapEventArgs : ItemEventArgs
{
    private VersionedName first;

    private VersionedName second;

    private int firstIndex;

    private int secondIndex;

    public new VersionedName Item
    {
        get
        {
            return this.first;
        }
    }

    public VersionedName Second
    {
        get
        {
            return this.second;
        }
    }

    public int FirstIndex
    {
        get
        {
            return this.firstIndex;
        }
    }

    public int SecondIndex
    {
        get
        {
            return this.secondIndex;
        }
    }

    public SwapEventArgs(IRecordNotifier item, VersionedName first, VersionedName second, int firstIndex, int secondIndex) : base(item)
    {
        this.first = first;
        this.second = second;
        this.firstIndex = firstIndex;
        this.secondIndex = secondIndex;
    }
}

/// <summary>
/// Item is the old start; OldEnd, NewStart and NewEnd complete the old and new spans.
/// </summary>
public class ReorderEventArgs : ItemEventArgs
{
    private int oldStart;

    private int oldEnd;

    private int newStart;

    private int newEnd;

    public new int Item
    {
        get
        {
            return this.oldStart;
        }
    }

    public int OldEnd
    {
        get
        {
            return this.oldEnd;
        }
    }

    public int NewStart
    {
        get
        {
            return this.newStart;
        }
    }

    public int NewEnd
    {
        get
        {
            return this.newEnd;
        }
    }

    public ReorderEventArgs(IRecordNotifier item, int oldStart, int oldEnd, int newStart, int newEnd) : base(item)
    {
        this.oldStart = oldStart;
        this.oldEnd = oldEnd;
        this.newStart = newStart;
        this.newEnd = newEnd;
    }
}
