/*
 * Declares two contracts. The first is a completion source that exposes a Box through Source and a
 * Completed F# event carrying plain EventArgs. The second is a collection of change-context items
 * that adds Box, Point and numeric-range queries, each taking an ItemComparer, plus adding items
 * in bulk and replacing all of them at once.
 */
using System;
namespace App.Contracts
{
    public interface ICompletionSource
    {
        [System.Runtime.CompilerServices.SpecialName()]
        Box Source();
        [System.Runtime.CompilerServices.SpecialName()]
        Microsoft.FSharp.Control.IEvent<System.EventHandler<System.EventArgs>, System.EventArgs> Completed();
    }
    public interface IBatchCollection<T> : System.Collections.Generic.ICollection<T> where T : global::App.Bases.IChangeContext
    {
        System.Collections.Generic.IEnumerable<T> Query(Box box, ItemComparer comparer);
        System.Collections.Generic.IEnumerable<T> Query(Point point, ItemComparer comparer);
        System.Collections.Generic.IEnumerable<T> QueryRange(double start, double end, ItemComparer comparer);
        void AddRange(System.Collections.Generic.IEnumerable<T> items);
        void ReplaceAll(System.Collections.Generic.IEnumerable<T> items);
    }
}
