using System;
using System.Collections.Generic;
using App.Bases;
using App.Contracts;
using Microsoft.FSharp.Core;

namespace XmlParsing {
internal static partial class ClosureAdapters
{
    /// <summary>
    /// The positions of a list walked from its first item (Horizontal) or from its last
    /// (Vertical), given the last position.
    /// </summary>
    internal static IEnumerable<int> Positions(ItemComparer comparer, int last)
    {
        if (comparer.Index == 1)
        {
            for (int i = last; i >= 0; i--)
            {
                yield return i;
            }
        }
        else
        {
            for (int i = 0; i <= last; i++)
            {
                yield return i;
            }
        }
    }

    /// <summary>
    /// Steps to the next position whose item passes the test; state 1 walks, state 3 is the end.
    /// A list changed since the walk began fails the walk.
    /// </summary>
    internal static int NextMatch<T>(ObservableList<T> source, int version, ref IEnumerator<int> enumerator, ref int state, ref T current, ItemComparer comparer, int last, Func<T, bool> test) where T : IChangeContext
    {
        if (state == 0)
        {
            enumerator = Positions(comparer, last).GetEnumerator();
            state = 1;
        }
        if (state == 1)
        {
            while (enumerator.MoveNext())
            {
                if (source.Version != version)
                {
                    throw new InvalidOperationException("The collection was modified");
                }
                T item = source.Items[enumerator.Current];
                if (test(item))
                {
                    current = item;
                    return 1;
                }
            }
            state = 3;
            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(enumerator);
        }
        current = default(T);
        return 0;
    }

    internal sealed partial class FilteredSequence<T>
    {
        /// <summary>
        /// The items that lie in the selecting box.
        /// </summary>
        public override int GenerateNext(ref IEnumerable<T> next)
        {
            Box selector = this.Selector;
            return NextMatch(this.Source, this.StartIndex, ref this.Enumerator, ref this.State, ref this.Current, this.Comparer, this.Position, item => item.Matches(selector));
        }
    }

    internal sealed partial class MappedSequence<T>
    {
        /// <summary>
        /// The items that hold the point.
        /// </summary>
        public override int GenerateNext(ref IEnumerable<T> next)
        {
            Point point = this.Mapper;
            return NextMatch(this.Source, this.StartIndex, ref this.Enumerator, ref this.State, ref this.Current, this.Comparer, this.Position, item => item.Matches(point));
        }
    }

    internal sealed partial class RangeSequence<T>
    {
        /// <summary>
        /// The items within the range from Offset to Step.
        /// </summary>
        public override int GenerateNext(ref IEnumerable<T> next)
        {
            double from = this.Offset;
            double to = this.Step;
            return NextMatch(this.Source, this.Low, ref this.Enumerator, ref this.State, ref this.Current, this.Comparer, this.High, item => item.InRange(from, to));
        }
    }
}
}
